using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DefaultInstantiator : IInstantiator
{
    public GameObject Instantiate(GameObject pGameObject, Vector3 pPosition, Transform pParent)
    {
        // When a parent is given, pPosition is ignored and the prefab keeps its local transform.
        if (pParent != null)
        {
            return Object.Instantiate(pGameObject, pParent);
        }
        return Object.Instantiate(pGameObject, pPosition, Quaternion.identity);
    }
}
