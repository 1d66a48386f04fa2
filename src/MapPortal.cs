/*
 * Teleports the local player to another portal in the scene when they enter this trigger. If the
 * current time forbids travel, it shows a warning popup instead. The destination portal is locked
 * to the arriving player, so landing inside it does not send them straight back, and leaving that
 * portal's trigger unlocks it again. The destination is whichever other MapPortal is found first.
 */
using UnityEngine;

public class MapPortal : MonoBehaviour
{
    private MapPortal m_mapPortal;
    private PlayerController m_playerController;
    private bool m_isPortalEnabled;

    private void Start()
    {
        EnablePortal();
    }

    public void EnablePortal()
    {
        m_isPortalEnabled = true;
    }

    public void DisablePortal()
    {
        m_isPortalEnabled = false;
    }

    public void UnlockPortal()
    {
        m_playerController = null;
    }

    public void LockPortal(PlayerController pPlayerController)
    {
        m_playerController = pPlayerController;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameTimeState timeState = UnitySingletonHelper<GameStateController>.GetOrFind().TimeEmitter.LastValue;
        // Travel is blocked on day 0, or once the hour reaches the warning threshold. Only the
        // owner of the entering player sees the popup, and the portal does nothing else.
        if (timeState.Dates == 0 || timeState.Hours >= GameValueProvider.GetSingle(GameValue.TIME_WARNING))
        {
            if (collision.CompareTag("Player") == false)
            {
                return;
            }
            if (collision.GetComponent<Photon.Pun.PhotonView>().IsMine)
            {
                FindObjectOfType<Popup>().ShowPopup(new PopupModel(GameTextLoader.Load(3107)));
            }
            return;
        }

        if (m_isPortalEnabled == false)
        {
            return;
        }

        if (collision.CompareTag("Player") == false)
        {
            return;
        }

        // A portal locked to a player ignores every entry until that player has left it.
        if (m_playerController != null)
        {
            return;
        }

        PlayerController controller = collision.GetComponent<PlayerController>();
        if (controller.PhotonView.IsMine == false)
        {
            return;
        }

        MapPortal otherPortal = FindMapPortal(this);
        // The lock is set before the move, so when the player appears inside the destination's
        // trigger, its enter handler sees the lock and returns.
        otherPortal.LockPortal(controller);
        controller.transform.position = otherPortal.transform.position;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // This exit path checks day 0 only. On later days past the warning hour, it still runs the
        // normal unlock below.
        if (UnitySingletonHelper<GameStateController>.GetOrFind().TimeEmitter.LastValue.Dates == 0)
        {
            if (collision.CompareTag("Player") == false)
            {
                return;
            }
            if (collision.GetComponent<Photon.Pun.PhotonView>().IsMine)
            {
                FindObjectOfType<Popup>().HidePopup();
            }
            return;
        }

        if (m_isPortalEnabled == false)
        {
            return;
        }

        if (collision.CompareTag("Player") == false)
        {
            return;
        }

        PlayerController controller = collision.GetComponent<PlayerController>();
        if (controller.PhotonView.IsMine == false)
        {
            return;
        }

        // Only the player who holds the lock can release it by leaving.
        if (controller == m_playerController)
        {
            UnlockPortal();
        }
    }

    /// <summary>
    /// Returns the first MapPortal in FindObjectsOfType order that is not pThis, or null when no
    /// other portal exists. With more than two portals, the result depends on that order.
    /// </summary>
    public static MapPortal FindMapPortal(MapPortal pThis)
    {
        MapPortal[] mapPortals = FindObjectsOfType<MapPortal>();
        foreach (MapPortal mapPortal in mapPortals)
        {
            if (mapPortal == pThis)
            {
                continue;
            }

            return mapPortal;
        }
        return null;
    }
}
