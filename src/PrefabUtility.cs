/*
 * Loads a prefab from Resources by path and instantiates it. When nothing is found at the path, it
 * logs a warning and returns null.
 */
using UnityEngine;
using Object = System.Object;

public static class PrefabUtility
{
    public static GameObject Instantiate(string pPath)
    {
        var prefab = Resources.Load<GameObject>(pPath);
        if (prefab == null)
        {
            Debug.LogWarning($"prefab from [{pPath}] is null");
            return null;
        }
        return GameObject.Instantiate(prefab);
    }
    
    public static T Instantiate<T>(string pPath)
    {
        // If the load fails, Instantiate returns null and this GetComponent call throws.
        return Instantiate(pPath).GetComponent<T>();
    }
}
