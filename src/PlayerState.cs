/// <summary>
/// Get-only snapshot of a player: animation index, name, number, health, max health, hunger and a
/// death flag. The three-argument constructor sets only health, max health and hunger, and uses
/// animation index 1, an empty name and number, and alive.
/// </summary>
public struct PlayerState 
{
    public int PlayerAnimationIndex { get; }
    public string Name { get; }
    public string PlayerNo { get; }
    public int Health { get; }
    public int MaxHealth { get; }
    public int Hunger { get; }
    public bool IsDead { get; }

    public PlayerState(int pPlayerAnimationIndex, string name, string playerNo, int health, int maxHealth, int pHunger, bool pIsDead)
    {
        PlayerAnimationIndex = pPlayerAnimationIndex;
        Name = name;
        PlayerNo = playerNo;
        Health = health;
        MaxHealth = maxHealth;
        Hunger = pHunger;
        IsDead = pIsDead;
    }

    public PlayerState(int health, int maxHealth, int hunger)
    {
        PlayerAnimationIndex = 1;
        Name = "";
        PlayerNo = "";
        Health = health;
        MaxHealth = maxHealth;
        Hunger = hunger;
        IsDead = false;
    }
}
