public enum GameValue
{
	/// <summary>
	/// Hour spent on hunger once
	/// </summary>
	HUNGER_HOURS,

	/// <summary>
	/// Amount of decrease once
	/// </summary>
	HUNGER_DECREASE_AMOUNT,

	/// <summary>
	/// Days to die hunger
	/// </summary>
	HUNGER_DEATH_TIME,
	
	/// <summary>
	/// Amount required for food
	/// </summary>
	HUNGER_FEED_AMOUNT,

	/// <summary>
	/// Values below are read as floats through IGameValueLoader.LoadSingle; integer-like entries
	/// need casting by the caller.
	/// </summary>
	MAX_MISSION_COUNT,
	ROLL_TIME,
	ROLL_SPEED,
	ROLL_COOLDOWN,
	AGGRO_RANGE,
	AGGRO_WALK_RANGE,
	PAY_DAY_END,
	PAY_FOOD,
	TIME_PER_REAL_TIME,
	TIME_END,
	TIME_WARNING,
	TIME_START,
	TIME_GATE_WARNING,
}
