/// <summary>
/// Builds stage objects from string ids.
/// </summary>
public interface IGameStageFactory
{
    /// <summary>
    /// Create target GameStageObject
    /// </summary>
    /// <param name="pID">Load id as string</param>
    GameStageObject CreateStage(string pID);
}
