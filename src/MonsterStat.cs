/// <summary>
/// Fixed stats for one monster id: Type names the corpse prefab, Attack is contact damage, Speed is
/// movement speed and Cooldown is the delay between attacks in milliseconds.
/// </summary>
public struct MonsterStat
{
    public int HP { get; }
    public int Type { get; }
    public int Attack { get; }
    public float Speed { get; }
    public float DamageReduction { get; }
    public float Cooldown { get; }

    public MonsterStat(int pHP, int pType, int pAttack, float pSpeed, float pDamageReduction, float pCooldown)
    {
        HP = pHP;
        Type = pType;
        Attack = pAttack;
        Speed = pSpeed;
        DamageReduction = pDamageReduction;
        Cooldown = pCooldown;
    }

}
