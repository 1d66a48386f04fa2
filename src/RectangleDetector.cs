/*
 * Finds another object inside a box placed relative to this transform, on the layers set in the
 * inspector.
 */
using UnityEngine;

public class RectangleDetector : MonoBehaviour, IDetector
{
    [SerializeField]
    Vector2 m_pointPivot;
    [SerializeField]
    Vector2 m_size;
    [SerializeField]
    LayerMask m_layerMask;

    Collider2D[] m_collider;
    int m_layer;

    void Awake()
    {
        // Holds at most 10 hits per query; further overlaps are not reported.
        m_collider = new Collider2D[10];
        // The mask is read once here, so changing m_layerMask later has no effect.
        m_layer = m_layerMask.value;
    }

    public void BindModel(Vector2 pPivot, Vector2 pSize)
    {
        m_pointPivot = pPivot;
        m_size = pSize;
    }

    public GameObject TryDetect()
    {
        var hitCount = Physics2D.OverlapBoxNonAlloc(m_pointPivot + (Vector2)transform.position, m_size, 0.0f,
                m_collider,
                m_layer);
        // Returns the first hit that is not this GameObject, or null if there is none; colliders
        // on child objects are not skipped.
        for (int i = 0; i < hitCount; ++i)
        {
            if (m_collider[i].gameObject == gameObject)
            {
                // It Is Me
                continue;
            }
            return m_collider[i].gameObject;
        }
        return null;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the same box that TryDetect tests, shown in the scene view.
        Gizmos.DrawWireCube(transform.position + (Vector3)m_pointPivot, m_size);
    }
}
