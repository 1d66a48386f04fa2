/// <summary>
/// Looks up one float tuning value for each GameValue key.
/// </summary>
public interface IGameValueLoader
{
    float LoadSingle(GameValue value);
}
