/*
 * Finds tagged child markers by their stage tag. At start, it gives each child collider named
 * "collider" a 2D shadow caster whose outline matches that box collider. The outline is written by
 * reflection into the non-public shape path field of ShadowCaster2D, together with a hash field.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class GameStageObject : MonoBehaviour
{
    public GameStageTagObject GetTagObject(GameStageTag pTag)
    {
        // GetComponentsInChildren also includes this object itself. The first match in that order
        // is returned, and a missing tag logs an error and returns null.
        GameStageTagObject[] tagObjects = GetComponentsInChildren<GameStageTagObject>();
        foreach (GameStageTagObject tagObject in tagObjects)
        {
            if (tagObject.GameTag == pTag)
            {
                return tagObject;
            }
        }

        Debug.LogError(string.Format("GameStageObject :: tag object with {0} not found", pTag));
        return null;
    }

    private void Start()
    {
        FieldInfo shapePathField = typeof(ShadowCaster2D).
            GetField("m_ShapePath", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo shapeHashField = typeof(ShadowCaster2D).
            GetField("m_ShapePathHash", BindingFlags.Instance | BindingFlags.NonPublic);

        Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D collider in colliders)
        {
            // Only colliders on a GameObject named exactly "collider" get a shadow caster, and all
            // other colliders are left alone.
            if (collider.name != "collider")
            {
                continue;
            }

            ShadowCaster2D shadowCaster = collider.gameObject.AddComponent<ShadowCaster2D>();
            shadowCaster.castsShadows = true;

            // Corners are in the collider's local space: the offset plus or minus half the size.
            // Example: offset (0,0) and size (2,4) give top-left (-1,2) and bottom-right (1,-2).
            BoxCollider2D boxCollider2d = collider as BoxCollider2D;

            Vector2 topLeft = boxCollider2d.offset + new Vector2(-boxCollider2d.size.x / 2, boxCollider2d.size.y / 2);
            Vector2 topRight = boxCollider2d.offset + new Vector2(boxCollider2d.size.x / 2, boxCollider2d.size.y / 2);
            Vector2 bottomLeft = boxCollider2d.offset + new Vector2(-boxCollider2d.size.x / 2, -boxCollider2d.size.y / 2);
            Vector2 bottomRight = boxCollider2d.offset + new Vector2(boxCollider2d.size.x / 2, -boxCollider2d.size.y / 2);

            // The corners are listed top-left, bottom-left, bottom-right, top-right, which walks
            // once around the box.
            shapePathField.SetValue(shadowCaster, new Vector3[] { topLeft, bottomLeft, bottomRight, topRight });
            // A new random value in the hash field makes the caster see the shape as changed, so
            // it rebuilds its shadow from the new path.
            shapeHashField.SetValue(shadowCaster, Random.Range(int.MinValue, int.MaxValue));
        }
    }
}
