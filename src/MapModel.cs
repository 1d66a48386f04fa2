/*
 * Reads game time and mission data from scene singletons and static lookups, and moves mission
 * location markers for the map presenter.
 */
using UnityEngine;

public class MapModel : IMapModel
{
    public GameTimeState GetGameTimeState()
    {
        var stateController = UnitySingletonHelper<GameStateController>.GetOrFind();
        // Returns the last value the time emitter pushed, not a freshly computed time.
        return stateController.TimeEmitter.LastValue;
    }

    public MissionData[] GetMissionDatas()
    {
        var stateController = UnitySingletonHelper<GameStateController>.GetOrFind();
        return MissionObject.GetBindedMissionDatas();
    }

    public void ShowLocate(int pMissionID)
    {
        var locate = MissionPoint.GetMissionPoint(pMissionID);
        locate.Locate();
    }

    public void HighlightLocate(int pMissionID)
    {
        var locate = MissionPoint.GetMissionPoint(pMissionID);
        locate.LocateHighlight();
    }

    public void HideAllLocate()
    {
        // Walks missions cleared since the map opened as well, so their markers are hidden along
        // with the rest.
        var allMissions = MissionObject.GetBindedMissionDatasIncludeCleared();
        foreach(var mission in allMissions)
        {
            var location = MissionPoint.GetMissionPoint(mission.ID);
            location.HideLocate();
        }
    }
}
