/*
 * Spawns and destroys bullets on this client and mirrors each action on the other clients through
 * RPCs, with bullets keyed by the owner's actor number and a bullet ID supplied by the caller.
 * SpawnBullet and KillBullet first send the RPC to the other clients and then call the same RPC
 * method directly, so every client builds the same owner-to-ID-to-GameObject table. RemovePlayer
 * destroys every bullet one owner left behind and drops that owner's entry.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class BulletController : MonoBehaviour
{
    private PhotonView m_photonView;
    /// <summary>
    /// The outer key is the owner's actor number and the inner key is the bullet ID, so an ID only
    /// has to be unique among one owner's bullets.
    /// </summary>
    private Dictionary<int, Dictionary<int, GameObject>> m_bulletDictionaryByUserID;
    private Projectile m_bulletPrefab;

    private void Awake()
    {
        m_photonView = GetComponent<PhotonView>();
        m_bulletDictionaryByUserID      = new Dictionary<int, Dictionary<int, GameObject>>();
        m_bulletPrefab                  = Resources.Load<Projectile>(PrefabPath.PlayerBullet);
    }

    public Projectile SpawnBullet(int pID, Vector2 pPosition, Vector2 pVelocity)
    {
        var actorNumber = PhotonNetwork.LocalPlayer.ActorNumber;
        // The RPC goes only to the other clients, because the local copy is made by the direct
        // call below, which can return its Projectile to the caller.
        m_photonView.RPC(nameof(RPCSpawnBullet), RpcTarget.Others, actorNumber, pID, pPosition, pVelocity);

        return RPCSpawnBullet(actorNumber, pID, pPosition, pVelocity);
    }

    public void KillBullet(int pID)
    {
        var actorNumber = PhotonNetwork.LocalPlayer.ActorNumber;
        m_photonView.RPC(nameof(RPCDestroyBullet), RpcTarget.Others, actorNumber, pID);

        // Same pattern as spawning: others are told by RPC and the local bullet is removed
        // directly.
        RPCDestroyBullet(actorNumber, pID);
    }

    public void RemovePlayer(int pId)
    {
        // An owner with no table, for example one who never fired, is only logged.
        if (!m_bulletDictionaryByUserID.TryGetValue(pId, out var dict))
        {
            Debug.Log(string.Format("[{0}] is not found", pId));
            return;
        }

        foreach(var gameObj in dict.Values)
        {
            Destroy(gameObj);
        }
        dict.Clear();

        m_bulletDictionaryByUserID.Remove(pId);
    }

    [PunRPC]
    private Projectile RPCSpawnBullet(int pOwner, int pID, Vector2 pPosition, Vector2 pVelocity)
    {
        // Each owner's inner table is created on that owner's first bullet.
        if(!m_bulletDictionaryByUserID.TryGetValue(pOwner, out var dict))
        {
            dict = new Dictionary<int, GameObject>();
            m_bulletDictionaryByUserID[pOwner] = dict;
        }

        var bullet          = Instantiate(m_bulletPrefab);
        bullet.transform.position           = pPosition;
        // The velocity is split into direction and speed, e.g. (3, 4) becomes direction (0.6, 0.8)
        // and speed 5.
        bullet.Bind(pVelocity.normalized, pVelocity.magnitude, null);
        bullet.transform.LookAt2D(pPosition + pVelocity);

        // Dictionary.Add throws if this owner already has a live bullet with pID, so callers must
        // not reuse an ID before killing it.
        dict.Add(pID, bullet.gameObject);

        return bullet;
    }

    [PunRPC]
    private void RPCDestroyBullet(int pOwner, int pID)
    {
        if (!m_bulletDictionaryByUserID.TryGetValue(pOwner, out var dict))
        {
            Debug.Log(string.Format("[{0}] is not found", pOwner));
            return;
        }

        // An unknown bullet ID is only logged, so a kill can safely arrive after RemovePlayer has
        // already cleared the owner.
        if(dict.TryGetValue(pID, out var bullet))
        {
            Destroy(bullet);
            dict.Remove(pID);
            return;
        }

        Debug.Log(string.Format("bullet [{0}] is now found from {1}", pID, pOwner));
    }
}
