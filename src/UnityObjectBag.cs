/*
 * An ObjectBag for components. Idle objects are kept inactive under a parent transform, and they
 * are unparented and activated when handed out.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class UnityObjectBag<TObject> : ObjectBag<TObject> where TObject : Component, IPoolable
{
    private Transform _objectParent;

    public UnityObjectBag(Func<TObject> pObjectSpawn, Action<TObject> pObjectReset, int pInitSize, Transform pParent)
    {
        _objectSpawn = pObjectSpawn;
        _objectReset = pObjectReset;

        _objectBag = new ConcurrentBag<TObject>();
        _objectParent = pParent;

        for (var i = 0; i < pInitSize; i++)
        {
            var obj = _objectSpawn();
            // Pre-spawned objects start inactive under the parent. Objects spawned later, in
            // GetObject, skip this step.
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(pParent);
            _objectBag.Add(obj);
        }
    }

    public override TObject GetObject()
    {
        // The base call takes or spawns the object, sets its release callback and resets it, all
        // before activation. So a reused object is reset while still inactive.
        var instance = base.GetObject();
        instance.gameObject.SetActive(true);
        // Setting parent to null moves the object to the scene root.
        instance.transform.parent = null;
        return instance;
    }

    public override void Release(TObject pObject)
    {
        base.Release(pObject);

        // Reparenting and deactivation happen after the object is already back in the bag.
        pObject.transform.SetParent(_objectParent);
        pObject.gameObject.SetActive(false);
    }
}
