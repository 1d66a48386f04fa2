/*
 * Looks for 2D colliders in the chosen layers inside a circle offset from the object, and draws
 * that circle as a gizmo in the editor.
 */
using UnityEngine;

public class LayerChecker : MonoBehaviour
{
    [SerializeField] private Vector2 m_checkOffset;
    [SerializeField] private float m_radius;
    [SerializeField] private LayerMask m_targetLayer;
    
    private Collider2D[] m_cacheColliders;
    
    private void Awake()
    {
        // At most ten hits are stored. This does not matter, because only whether any hit exists
        // is checked.
        m_cacheColliders = new Collider2D[10];
    }
    
    public bool IsGround()
    {
        // The offset is added in world space with z 0, so the object's rotation and scale do not
        // move or resize the circle.
        return Physics2D.OverlapCircleNonAlloc(transform.position + (Vector3)m_checkOffset,
            m_radius,
            m_cacheColliders,
            m_targetLayer) > 0;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + (Vector3)m_checkOffset, m_radius);
    }
}
