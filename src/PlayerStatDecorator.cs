/// <summary>
/// One additive contribution of Value to the stat Type. PlayerStat sums every decorator that shares
/// a type.
/// </summary>
public class PlayerStatDecorator
{
    public PlayerStatType Type { get; }

    public float Value { get; }

    public PlayerStatDecorator(PlayerStatType type, float value)
    {
        Type = type;
        Value = value;
    }
}
