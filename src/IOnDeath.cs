/// <summary>
/// Single parameterless callback for reacting to death.
/// </summary>
public interface IOnDeath
{
    void OnDeath();
}
