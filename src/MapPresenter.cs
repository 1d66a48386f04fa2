/*
 * Coordinates the map view and model: showing lists missions and marks their locations, hiding
 * removes every marker, and a button in an entry highlights one location. Both BindView and
 * BindModel must run before Show, Hide or Update uses them.
 */
using System.Linq;
using UnityEngine;

public class MapPresenter : MonoBehaviour, IMapPresenter
{
    private IMapView m_mapView;
    private IMapModel m_mapModel;
    private bool
        m_isShowing;

    public void BindView(IMapView pView)
    {
        m_mapView = pView;
    }

    public void BindModel(IMapModel pModel)
    {
        m_mapModel = pModel;
    }

    public void Show()
    {
        m_mapView.Show();
        var missionDatas = m_mapModel.GetMissionDatas();
        m_mapView.ShowMission(missionDatas);

        foreach(var missionData in missionDatas)
        {
            m_mapModel.ShowLocate(missionData.ID);
        }
        // Set last so Update only starts refreshing the time once the map is fully shown.
        m_isShowing = true;
    }

    void Update()
    {
        if(!m_isShowing)
            return;

        // Refreshes every frame with the text after the last '-' in the time state's string, or
        // the whole string if there is none.
        m_mapView.ShowTime(m_mapModel.GetGameTimeState().ToString().Split('-').Last());
    }

    public void Hide()
    {
        m_mapView.Hide();
        m_isShowing = false;
        m_mapModel.HideAllLocate();
    }

    public void OnShowLocate(int pMissionID)
    {
        m_mapModel.HighlightLocate(pMissionID);
    }

    public void Toggle()
    {
        if(m_isShowing)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }
}
