/// <summary>
/// Loads item spawn data for a given numeric ID.
/// </summary>
public interface IItemSpawnSystem
{
    ItemSpawnData LoadItemSpawnData(int pID);
}
