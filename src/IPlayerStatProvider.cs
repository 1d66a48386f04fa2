/// <summary>
/// Returns a float value for each PlayerStatType asked for.
/// </summary>
public interface IPlayerStatProvider
{
    float GetValue(PlayerStatType pType);
}
