/// <summary>
/// Loads weapon data or a weapon model by numeric ID.
/// </summary>
public interface IWeaponModelFactory
{
	WeaponData LoadData(int pID);
	WeaponModel LoadModel(int pID);
}
