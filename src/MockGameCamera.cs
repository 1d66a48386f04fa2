/*
 * Moves the camera each physics step to follow a target with an offset, and sets the orthographic
 * zoom; Impulse does nothing.
 */
using UnityEngine;

public class MockGameCamera : MonoBehaviour, IGameCamera
{
    Transform m_followTarget;
    Vector2 m_followOffset;
    Camera m_camera;
    void Awake()
    {
        m_camera = GetComponent<Camera>();
    }
    public Vector3 GetPosition()
    {
        return transform.position;
    }
    public void Impulse(Vector2 pWay, float pIntensity)
    {
    }
    public void SetFollow(Transform pTransform)
    {
        m_followTarget = pTransform;
    }
    public void SetFollowOffset(Vector2 pOffset)
    {
        m_followOffset = pOffset;
    }
    void FixedUpdate()
    {
        // With no target, the camera stays where it was placed.
        if (m_followTarget == null)
        {
            return;
        }
        var position = m_followTarget.position + (Vector3)m_followOffset;
        SetPosition(position);
    }
    public void SetPosition(Vector3 position)
    {
        var nextPosition = position;
        // The z coordinate is forced to -10 whatever is passed, so the follow target's depth never
        // moves the camera.
        nextPosition.z = -10.0f;
        transform.position = nextPosition;
    }
    public void SetZoom(float pAmount)
    {
        // A larger value shows more of the world.
        m_camera.orthographicSize = pAmount;
    }
}
