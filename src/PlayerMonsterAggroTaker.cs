/*
 * Alerts enemies near the player by passing this player's PhotonView to each enemy's
 * IReceiver<PhotonView>. Walking and gunfire use two radii read from game values in Awake.
 */
using Photon.Pun;
using UnityEngine;

public class PlayerMonsterAggroTaker : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_enemyLayerMask;

    private float m_aggroRange;

    private float m_walkAggroRange;

    private Collider2D[] m_colliders;

    private PhotonView m_view;

    private void Awake()
    {
        m_aggroRange = GameValueProvider.GetSingle(GameValue.AGGRO_RANGE);
        m_walkAggroRange = GameValueProvider.GetSingle(GameValue.AGGRO_WALK_RANGE);

        m_view = GetComponent<PhotonView>();

        // A fixed buffer of 30, so colliders beyond the first 30 found in one query are dropped.
        m_colliders = new Collider2D[30];
    }

    public void TakeAggroWalk()
    {
        TakeAggro(m_walkAggroRange);
    }

    public void TakeAggroGun()
    {
        TakeAggro(m_aggroRange);
    }

    private void TakeAggro(float pRange)
    {
        // Fills the shared buffer without allocating and returns how many entries are valid.
        // Entries past nCount hold data from earlier queries.
        var nCount = Physics2D.OverlapCircleNonAlloc(transform.position, pRange, m_colliders, m_enemyLayerMask.value);
        if (nCount > 0)
        {
            for (int i = 0; i < nCount; ++i)
            {
                var collider = m_colliders[i];
                // The collider must have the Enemy tag and also carry a receiver.
                if (collider.CompareTag("Enemy") && collider.TryGetComponent(out IReceiver<PhotonView> receiver))
                {
                    if (receiver == null)
                        return;
                    receiver.OnReceive(m_view);
                }
            }
        }
    }

    /// <summary>
    /// Yellow shows the walking radius and red the gunfire radius. Before Awake runs, both radii
    /// are 0.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, m_walkAggroRange);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, m_aggroRange);
    }
}
