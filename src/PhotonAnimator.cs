/*
 * Mirrors the owning client's animation state and heading onto the copies of the same object on
 * other clients. It subscribes to the AniPlayer's state and heading emitters. When this client
 * owns the view, each emitted value is sent as a buffered RPC, and receivers force that state or
 * set that heading on their own AniPlayer.
 */
using Photon.Pun;
using UnityEngine;

public class PhotonAnimator : MonoBehaviour, IReceiver<string>, IReceiver<EntityHeading>
{
    private PhotonView  m_view;
    private AniPlayer   m_aniPlayer;

    private void Awake()
    {
        m_view      = GetComponent<PhotonView>();
        m_aniPlayer = GetComponent<AniPlayer>();

        m_aniPlayer.StateEmitter.Subscribe(this);
        m_aniPlayer.HeadingEmitter.Subscribe(this);
    }

    public void OnReceive(string message)
    {
        // Only the owner broadcasts, so remote copies never send their own emitted values back.
        if (!m_view.IsMine)
            return;

        if (string.IsNullOrEmpty(message))
            return;

        // The call is buffered, so clients that join later replay it and still see the current
        // state.
        m_view.RPC(nameof(RPCSyncAnimationState), RpcTarget.OthersBuffered, message);
    }

    [PunRPC]
    private void RPCSyncAnimationState(string pMessage)
    {
        m_aniPlayer.ForceLock(pMessage);
    }

    public void OnReceive(EntityHeading message)
    {
        if (!m_view.IsMine)
            return;

        m_view.RPC(nameof(RPCSyncEntityHeading), RpcTarget.OthersBuffered, message);
    }

    [PunRPC]
    private void RPCSyncEntityHeading(EntityHeading pHeading)
    {
        m_aniPlayer.SetHeading(pHeading);
    }
}
