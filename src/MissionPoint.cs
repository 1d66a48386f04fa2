/*
 * Shows one waypoint marker for one mission and sets its place and icon from the state of the
 * MissionObject with the same ID. SpawnMissionPoint creates the prefab and calls Bind, which loads
 * the mission data and creates the hidden waypoint. Locate, LocateAt, LocateHighlight and
 * HideLocate all use the waypoint that Bind creates, so Bind has to run first. Locate puts the
 * marker at this point when the mission is not yet accepted or is clearable, and at the monster
 * spawner while the mission is in progress. GetMissionPoint finds a point by scanning every active
 * MissionPoint in the scene for a matching ID.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Local, not networked: it places a waypoint marker to match the state of its mission object.
/// </summary>
public class MissionPoint : MonoBehaviour
{
    private int m_id;
    private MissionData m_missionData;
    private GameObject m_wayPoint;

    private Coroutine m_highlightRoutine;

    public int ID => m_id;

    public void Bind(int pID)
    {
        m_id = pID;
        m_missionData = DependencyInjection.ServiceProvider.Global.GetService<IMissionFactory>().LoadMissionData(m_id);

        // The waypoint is a separate object that is not parented to this point.
        m_wayPoint = PrefabUtility.Instantiate(PrefabPath.WayPoint);
        m_wayPoint.gameObject.SetActive(false);
    }

    public void Locate()
    {
        MissionObject missionObject = MissionObject.GetMissionObject(m_id);
        if (missionObject == null)
        {
            // When no mission object has this ID, the waypoint keeps whatever state it already
            // had.
            return;
        }

        if (missionObject.State == MissionStateType.NotAccepted)
        {
            LocateAt(transform.position, GameSpriteLoader.LoadIcon(IconTypes.QuestAcceptable));
        }
        else if (missionObject.State == MissionStateType.DoingMission)
        {
            // 몬스터 위치로 이동
            MonsterSpawner monsterSpawner = MonsterSpawner.FindMonsterSpawner(m_missionData.SpawnPoint);
            // This uses the same accept icon as the NotAccepted case; only the position differs. A
            // state that matches none of these three branches leaves the waypoint unchanged.
            LocateAt(monsterSpawner.transform.position, GameSpriteLoader.LoadIcon(IconTypes.QuestAcceptable));
        }
        else if (missionObject.State == MissionStateType.Clearable)
        {
            LocateAt(transform.position, GameSpriteLoader.LoadIcon(IconTypes.QuestClear));
        }
    }

    public void LocateHighlight()
    {
        // Restarting the routine resets the 3-second highlight rather than stacking runs.
        if (m_highlightRoutine != null)
        { 
            StopCoroutine(m_highlightRoutine);
        }
        m_highlightRoutine = StartCoroutine(HighlightRoutine());
    }

    private void LocateAt(Vector3 pPos, Sprite pSprite)
    {
        m_wayPoint.gameObject.SetActive(true);
        m_wayPoint.GetComponent<SpriteRenderer>().sprite = pSprite;
        m_wayPoint.transform.position = pPos;
        // Child 0 is the highlight, which is cleared on every relocate.
        m_wayPoint.transform.GetChild(0).gameObject.SetActive(false);
    }

    public void HideLocate()
    {
        m_wayPoint.gameObject.SetActive(false);
    }

    public static MissionPoint GetMissionPoint(int pID)
    {
        MissionPoint[] missionPoints = FindObjectsOfType<MissionPoint>();
        foreach (MissionPoint point in missionPoints)
        {
            // Returns the first match or null. A point that was never bound has ID 0.
            if (point.m_id == pID)
            {
                return point;
            }
        }
        return null;
    }

    public static MissionPoint SpawnMissionPoint(int pId, Vector3 pPosition)
    {
        MissionPoint missionPoint = PrefabUtility.Instantiate<MissionPoint>(PrefabPath.MissionPoint);
        missionPoint.Bind(pId);
        missionPoint.transform.position = pPosition;
        return missionPoint;
    }

    private IEnumerator HighlightRoutine()
    {
        m_wayPoint.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        m_wayPoint.transform.GetChild(0).gameObject.SetActive(false);
    }
}
