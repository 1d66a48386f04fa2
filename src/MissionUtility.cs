/*
 * Creates a networked mission object at a point and binds it to mission data loaded by ID, without
 * returning the object.
 */
using Photon.Pun;
using UnityEngine;

public class MissionUtility
{
    public static void SpawnMission(Vector2 pPoint, int pID)
    {
        GameObject obj = PhotonNetwork.Instantiate("Prefabs/Mission", pPoint, Quaternion.identity);

        MissionObject missionObject = obj.GetComponent<MissionObject>();
        missionObject.Bind(DependencyInjection.ServiceProvider.Global.GetService<IMissionFactory>().LoadMissionData(pID));
    }
}
