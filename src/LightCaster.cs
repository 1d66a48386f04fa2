/*
 * Each frame, hides every object that was lit on the previous frame, then casts a fan of 2D rays
 * from this object and shows each LightVisible a ray hits. The visible set is the only state
 * carried between frames, so only objects hit in the current frame stay shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightCaster : MonoBehaviour
{
    [SerializeField] private int m_lightCount;
    [SerializeField] private float m_lightAngle;
    [SerializeField] private float m_angleOffset;
    [SerializeField] private LayerMask m_layerMask;

    private HashSet<LightVisible> m_lightVisibles;
    private List<LightVisible> m_lightVisibleRemoveList;

    private RaycastHit2D[] m_rayCastHits;

    private void Awake()
    {
        m_lightVisibles = new HashSet<LightVisible>();
        m_lightVisibleRemoveList = new List<LightVisible>();
        // This buffer is reused by every ray, so at most 30 hits are reported per ray.
        m_rayCastHits = new RaycastHit2D[30];
    }

    private void Update()
    {
        // Objects destroyed since the last frame compare equal to null under Unity's overload and
        // are skipped.
        foreach (LightVisible visible in m_lightVisibles)
        {
            if (visible == null)
            {
                continue;
            }
            visible.Hide();
        }
        m_lightVisibles.Clear();

        Vector2 startPos = transform.position;
        // Rays are spread evenly across m_lightAngle and centred on zero. Example: 5 rays over 60
        // degrees give a step of 15 and angles -30, -15, 0, 15, 30.
        float angleStep = m_lightAngle / (m_lightCount - 1);
        float rayAngle = -m_lightAngle / 2f;
        for (int lightIndex = 0; lightIndex < m_lightCount; lightIndex++)
        {
            float angle = rayAngle + angleStep * lightIndex;
            // Each angle plus m_angleOffset rotates the object's right direction about z, so the
            // fan is centred on right turned by the offset.
            Vector2 rayDir = Quaternion.Euler(0f, 0f, angle + m_angleOffset) * transform.right;
            // Results come back sorted by distance, nearest first.
            int hitCount = Physics2D.RaycastNonAlloc(startPos, rayDir, m_rayCastHits, Mathf.Infinity, m_layerMask);
            // Only the nearest three hits of each ray count. A LightVisible is lit and the ray
            // goes on through it, while a collider tagged Wall ends that ray.
            for (int hitIndex = 0; hitIndex < Mathf.Min(hitCount, 3); hitIndex++)
            {
                RaycastHit2D hit = m_rayCastHits[hitIndex];
                if (hit.collider != null)
                {
                    Debug.DrawLine(startPos, hit.point, Color.red);

                    LightVisible visible;

                    if (hit.collider.gameObject.TryGetComponent(out visible))
                    {
                        m_lightVisibles.Add(visible);
                        visible.Show();
                        continue;
                    }

                    if (hit.collider.gameObject.CompareTag("Wall"))
                    {
                        break;
                    }
                }
                else
                {
                    Debug.DrawLine(startPos, startPos + rayDir * 999f, Color.green);
                }
            }
        }
    }
}
