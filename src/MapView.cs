/*
 * The map screen: a fixed pool of mission entries, a time label and a CanvasGroup for visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapView : MonoBehaviour, IMapView
{
    [SerializeField] private MapMissionDisplay[] m_missionDisplay;
    [SerializeField] private Text m_timeText;
    private IMapPresenter m_mapPresenter;
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        // The presenter must sit on the same GameObject; the view registers itself with it here.
        m_mapPresenter = GetComponent<IMapPresenter>();
        m_canvasGroup  = GetComponent<CanvasGroup>();
        m_mapPresenter.BindView(this);
    }

    public void Show()
    {
        m_canvasGroup.Show();
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
    }

    public void ShowMission(MissionData[] pMissionData)
    {
        // Every entry is hidden first so a shorter list leaves no stale entries; more missions
        // than entries would run past the array.
        foreach(var mission in m_missionDisplay)
        {
            mission.Hide();
        }
        
        var iter = 0;
        foreach(var data in pMissionData)
        {
            m_missionDisplay[iter].Show();
            m_missionDisplay[iter].Bind(data, m_mapPresenter);
            ++iter;
        }
    }

    public void ShowTime(string pTime)
    {
        m_timeText.text = pTime;
    }
}
