/// <summary>
/// Map view that shows a time string and an array of missions.
/// </summary>
public interface IMapView
{
    void Show();
    void Hide();
    void ShowTime(string pTime);
    void ShowMission(MissionData[] pMissionData);
}
