/// <summary>
/// Map data: the mission list, the game time state, and per-mission locate markers to show,
/// highlight or hide.
/// </summary>
public interface IMapModel
{
    void ShowLocate(int pMissionID);
    MissionData[] GetMissionDatas();
    GameTimeState GetGameTimeState();
    void HideAllLocate();
    void HighlightLocate(int pMissionID);
}
