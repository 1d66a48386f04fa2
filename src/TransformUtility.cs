/*
 * Extension methods on Transform for destroying children, turning to face a 2D point, and
 * depth-first searches by child name.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformUtility
{
    public static void ClearChilds(this Transform pTransform)
    {
        foreach(Transform child in pTransform)
        {
            // Destroy is deferred until the end of the frame, so the children stay in place while
            // the loop runs.
            GameObject.Destroy(child.gameObject);
        }
    }
    
    public static void LookAt2D(this Transform transform, Vector2 target)
    {
        target.x -= transform.position.x;
        target.y -= transform.position.y;

        // Atan2 gives the direction's angle in degrees, so local +x ends up facing the target.
        // From (0,0) to (1,1) the angle is 45. A target at the same position gives 0.
        float angle = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }
    
    public static Transform RecursiveFindChild(this Transform parent, string childName)
    {
        foreach (Transform child in parent)
        {
            // Each child is checked before its own subtree, so a match under an earlier sibling
            // wins over a later sibling. Null means no match anywhere.
            if (child.name == childName)
                return child;

            Transform found = RecursiveFindChild(child, childName);

            if (found != null)
                return found;
        }

        return null;
    }

    public static Transform[] RecursiveFindChildAll(this Transform parent, string childName)
    {
        List<Transform> transforms = new List<Transform>();
        
        foreach (Transform child in parent)
        {
            // The descendants of a matched child are not searched. For example, if B is named x
            // and has a child C also named x, only B is returned.
            if (child.name == childName)
            {
                transforms.Add(child);
            }
            else
            {
                var found = RecursiveFindChildAll(child, childName);
                transforms.AddRange(found);
            }
        }

        return transforms.ToArray();
    }
}
