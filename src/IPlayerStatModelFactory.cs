/// <summary>
/// Gives a player stat model and a default weapon ID for a difficulty.
/// </summary>
public interface IPlayerStatModelFactory
{
    PlayerStatModel LoadStatModelByDifficulty(int pDifficulty);
    int GetPlayerDefaultWeaponID(int pDifficulty);
}
