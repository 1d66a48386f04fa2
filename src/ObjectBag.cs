/*
 * Keeps idle pooled objects in a ConcurrentBag. GetObject takes one, or spawns a new one when the
 * bag is empty, gives it a release callback pointing back here, resets it and returns it.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class ObjectBag<TObject> where TObject : IPoolable
{
    protected Func<TObject> _objectSpawn;
    protected Action<TObject> _objectReset;

    protected ConcurrentBag<TObject> _objectBag;

	/// <summary>
	/// Leaves every field null, for subclasses that fill them in themselves.
	/// </summary>
	public ObjectBag() { }
	
	public ObjectBag(Func<TObject> pObjectSpawn, Action<TObject> pObjectReset, int pInitSize = 20)
	 {
	    _objectSpawn = pObjectSpawn;
	    _objectReset = pObjectReset;
	    
	    _objectBag = new ConcurrentBag<TObject>();
        for (var i = 0; i < pInitSize; i++)
        {
	       _objectBag.Add(_objectSpawn());
        }
	 }

	public virtual TObject GetObject()
	{
		// The bag guarantees no order, so any idle object may be handed out.
		var instance = _objectBag.TryTake(out var result) ? result : _objectSpawn();
		instance.SetRelease(() => Release(instance));
		// Reset runs on every hand-out, whether the object is reused or freshly spawned.
		_objectReset(instance);
		return instance;
	}

	public virtual void Release(TObject pObject)
	{
        _objectBag.Add(pObject);
	}
}
