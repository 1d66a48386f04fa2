/*
 * Flips the sprite vertically when z rotation is 90–270 degrees, keeping left-aimed guns upright.
 */
using UnityEngine;

public class PlayerGunFlip : MonoBehaviour
{
    [SerializeField] private SpriteRenderer m_targetRenderer;

    private void Update()
    {
        var z = transform.localEulerAngles.z;
        var nextFlipY = false;

        if (z <= 270 && z >= 90)
        {
            nextFlipY = true;
        }

        m_targetRenderer.flipY = nextFlipY;
    }
}
