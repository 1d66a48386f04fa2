/// <summary>
/// Cooldown snapshot, maximum and remaining, that SkillSystem pushes to its emitters on each tick.
/// </summary>
public struct SkillStateData
{
    public float MaxCooldown { get; }
    public float CurrentCooldown { get; }

    public SkillStateData(float pMaxCooldown, float pCurrentCooldown)
    {
        MaxCooldown = pMaxCooldown;
        CurrentCooldown = pCurrentCooldown;
    }
}
