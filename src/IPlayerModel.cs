/// <summary>
/// Player state contract: Init takes a PlayerStat, and damage and hunger calls change health,
/// hunger and the hunger-day count, with state emitted.
/// </summary>
public interface IPlayerModel
{
	void Init(PlayerStat pStat);

    IEmittable<PlayerState> StateEmitter { get; }

	PlayerStat Stat { get; }
	string Name { get; }
	float CurrentHealth { get; }
	float CurrentHunger { get; }
	int CurrentHungerDays { get; }

	void TakeDamage(int pDamage);
	void AddHunger(float pValue);
	void AddHungerDays();
    void ResetHungerDays();
}
