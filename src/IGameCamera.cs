/*
 * Camera control contract: directional impulse with strength, position access, a follow target
 * with offset, and zoom.
 */
using UnityEngine;

public interface IGameCamera
{
    void Impulse(Vector2 pWay, float pIntensity);
    void SetPosition(Vector3 position);
    Vector3 GetPosition();
    void SetFollow(Transform pTransform);
    void SetFollowOffset(Vector2 pOffset);
    void SetZoom(float pAmount);
}
