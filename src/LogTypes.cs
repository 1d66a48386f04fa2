/// <summary>
/// Log category tags: event, game, system and error.
/// </summary>
public enum LogTypes
{
    Event,
    Game,
    System,
    Error,
}
