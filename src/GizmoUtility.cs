/*
 * Draws a filled box gizmo at z 0 with zero depth, and leaves Gizmos.color set to pColor.
 */
using UnityEngine;

public static class GizmoUtility
{
    public static void DrawBox(Vector2 pPosition, Vector2 pSize, Color pColor)
    {
        Gizmos.color = pColor;
        Gizmos.DrawCube(pPosition, pSize);
    }
}
