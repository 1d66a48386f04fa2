/// <summary>
/// Tags for stage points: player spawn, team base and map entry.
/// </summary>
public enum GameStageTag
{
	PlayerSpawn,
	TeamBase,
	MapEntry,
}
