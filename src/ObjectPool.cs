/*
 * Groups ObjectBags by key. AssignObject must create a key's bag before anything is spawned or
 * released under that key. Objects go back to the bag of whatever key ReleaseObject is given.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<TKey, TObject> where TObject : IPoolable
{
    protected Dictionary<TKey, ObjectBag<TObject>> _poolByKey;

    public ObjectPool()
    {
        _poolByKey = new Dictionary<TKey, ObjectBag<TObject>>();
    }

    public virtual void AssignObject(TKey pKey, Func<TObject> pObjectSpawn, Action<TObject> pResetObject, int pSize = 20)
    {
        var bag = new ObjectBag<TObject>(pObjectSpawn, pResetObject, pSize);
        // Dictionary.Add throws ArgumentException if the key already has a bag.
        _poolByKey.Add(pKey, bag);
    }

    public virtual bool TrySpawnObject(TKey pKey, out TObject oObject)
    {
        var result = _poolByKey.TryGetValue(pKey, out var bag);
        // An unknown key yields default and false, and nothing is spawned.
        oObject = result ? bag.GetObject() : default;
        return result;
    }

    public virtual TObject SpawnObject(TKey pKey)
    {
        if (!_poolByKey.TryGetValue(pKey, out var bag))
            throw new Exception($"{pKey} is unknown key");

        return bag.GetObject();
    }

	public virtual void ReleaseObject(TKey pKey, TObject pObject)
	{
        if (!_poolByKey.TryGetValue(pKey, out var bag))
            throw new Exception($"{pKey} is unknown key");

		// Each bag also gives its objects a callback to its own Release, so this is one of two
		// ways back into the pool.
		bag.Release(pObject);
	}
}
