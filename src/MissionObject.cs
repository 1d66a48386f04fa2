/*
 * A networked marker for one mission that syncs its bound data and state to every client through
 * buffered Photon RPCs, so late joiners replay them. The owner listens to the game state's mission
 * models and broadcasts the Clearable state whenever the mission can be cleared. Each client then
 * updates its icon and plays a sound on first entering that state. Static helpers find mission
 * objects in the scene by data ID or collect their bound data.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class MissionObject : MonoBehaviour
{
    [SerializeField] private SpriteRenderer m_missionIcon;
    [SerializeField] private Sprite m_acceptableIcon;
    [SerializeField] private Sprite m_clearableIcon;

    private PhotonView m_photonView;

    private MissionData m_data;
    public MissionData Data => m_data;

    private MissionStateType m_state;
    public MissionStateType State => m_state;

    private Receiver<IEnumerable<MissionModel>> m_missionModelReceiver;

    private void Awake()
    {
        m_photonView = GetComponent<PhotonView>();
        // The initial state is set directly, without RPCSyncState, so the icon keeps its prefab
        // sprite until a state is synced.
        m_state = MissionStateType.NotAccepted;

        m_missionModelReceiver = new Receiver<IEnumerable<MissionModel>>(OnMissionUpdate);
        // Subscribing in Awake means the receiver is registered before Bind is called.
        UnitySingletonHelper<GameStateController>.GetOrFind().MissionModelsEmitter.Subscribe(m_missionModelReceiver);
    }

    private void OnMissionUpdate(IEnumerable<MissionModel> pModel)
    {
        // Only the owning client decides state changes, and the other clients just receive the
        // RPC.
        if (m_photonView.IsMine == false)
        {
            return;
        }

        if (UnitySingletonHelper<GameStateController>.GetOrFind().IsClearable(m_data.ID))
        {
            // This is sent again on every mission update while the mission is clearable. The sound
            // still plays only once, because RPCSyncState checks the previous state.
            m_photonView.RPC(nameof(RPCSyncState), RpcTarget.AllBufferedViaServer, MissionStateType.Clearable);
        }
    }

    public void Bind(MissionData pData)
    {
        m_data = pData;
        // The owner sets m_data locally, and every client, the owner included, then loads the same
        // data by ID from its own mission factory. The buffer covers late joiners.
        m_photonView.RPC(nameof(RPCBind), RpcTarget.AllBufferedViaServer, m_data.ID);
    }

    public void OnAccept()
    {
        m_photonView.RPC(nameof(RPCSyncState), RpcTarget.AllBufferedViaServer, MissionStateType.DoingMission);
    }

    public void OnClear()
    {
        m_photonView.RPC(nameof(RPCSyncState), RpcTarget.AllBufferedViaServer, MissionStateType.Cleared);
    }

    public void Destroy()
    {
        // Sent to all clients without buffering. Only the owner's copy acts, and its
        // PhotonNetwork.Destroy removes the object for everyone.
        m_photonView.RPC(nameof(RPCDestroy), RpcTarget.All);
    }

    [PunRPC]
    private void RPCBind(int pID)
    {
        m_data = DependencyInjection.ServiceProvider.Global.GetService<IMissionFactory>().LoadMissionData(pID);
    }

    [PunRPC]
    private void RPCSyncState(MissionStateType pState)
    {
        MissionStateType prev = m_state;
        m_state = pState;

        switch (m_state)
        {
            case MissionStateType.NotAccepted:
                m_missionIcon.sprite = m_acceptableIcon;
                m_missionIcon.color = Color.white;
                break;
            case MissionStateType.DoingMission:
                m_missionIcon.color = Color.clear;
                break;
            case MissionStateType.Clearable:
                // Playing only on entering Clearable keeps repeated Clearable syncs from replaying
                // the sound.
                if (prev != MissionStateType.Clearable)
                {
                    SoundSystem.Mission_ConditionClear.PlayLocal();
                }
                m_missionIcon.sprite = m_clearableIcon;
                m_missionIcon.color = Color.white;
                break;
            case MissionStateType.Cleared:
                // Cleared hides both the object's own sprite and the icon, but the object stays in
                // the scene.
                GetComponent<SpriteRenderer>().color = Color.clear;
                m_missionIcon.color = Color.clear;
                break;
        }
    }

    [PunRPC]
    private void RPCDestroy()
    {
        if (m_photonView.IsMine == false)
        {
            return;
        }

        PhotonNetwork.Destroy(m_photonView.gameObject);
    }

    /// <summary>
    /// Searches every MissionObject in the scene and returns the first whose data ID matches, or
    /// null if none does.
    /// </summary>
    public static MissionObject GetMissionObject(int pID)
    {
        MissionObject[] missionObjects = FindObjectsOfType<MissionObject>();

        foreach (MissionObject missionObject in missionObjects)
        {
            if (missionObject.m_data.ID == pID)
            {
                return missionObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the bound data of every mission object not yet cleared, in FindObjectsOfType order.
    /// </summary>
    public static MissionData[] GetBindedMissionDatas()
    {
        MissionObject[] missionObjects = FindObjectsOfType<MissionObject>();
        List<MissionData> list = new List<MissionData>();

        foreach (MissionObject missionObject in missionObjects)
        {
            if (missionObject.State == MissionStateType.Cleared)
            {
                continue;
            }
            list.Add(missionObject.m_data);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Same as the method above, but cleared missions are kept as well.
    /// </summary>
    public static MissionData[] GetBindedMissionDatasIncludeCleared()
    {
        MissionObject[] missionObjects = FindObjectsOfType<MissionObject>();
        List<MissionData> list = new List<MissionData>();

        foreach (MissionObject missionObject in missionObjects)
        {
            list.Add(missionObject.m_data);
        }
        return list.ToArray();
    }


    /// <summary>
    /// The object is created through Photon, so it appears on all clients, and Bind then syncs its
    /// data by ID.
    /// </summary>
    public static MissionObject SpawnMissionObject(int pID, Vector3 pPosition)
    {
        GameObject obj = PhotonNetwork.Instantiate("Prefabs/Mission", pPosition, Quaternion.identity);
        MissionObject missionObject = obj.GetComponent<MissionObject>();
        missionObject.Bind(DependencyInjection.ServiceProvider.Global.GetService<IMissionFactory>().LoadMissionData(pID));
        return missionObject;
    }
}
