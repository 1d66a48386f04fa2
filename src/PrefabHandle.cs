/*
 * Wraps one prefab and creates instances of it through an IInstantiator. The prefab is set in the
 * inspector or loaded from a Resources path. The instantiator comes from the global service
 * provider unless one is passed in. Every overload passes a position (or Vector3.zero) and a
 * parent (or null), and the generic overloads return a component from the new instance.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class PrefabHandle
{
    /// <summary>
    /// This field is not serialized, and each constructor sets it.
    /// </summary>
    readonly IInstantiator m_instantiator;
    [SerializeField] private GameObject m_prefab;
    
    public PrefabHandle()
    {
        // The instantiator comes from the global service provider. Only the two-argument
        // constructor takes one directly. The prefab is filled in by serialization after this
        // constructor has run.
        m_instantiator = DependencyInjection.ServiceProvider.Global.GetService<IInstantiator>();
    }
    
    public PrefabHandle(string pPath)
    {
        m_prefab = Resources.Load<GameObject>(pPath);
        // The null check comes after this line, so the service is looked up even when the load has
        // failed.
        m_instantiator = DependencyInjection.ServiceProvider.Global.GetService<IInstantiator>();
        if(m_prefab == null)
            throw new NullReferenceException("Prefab load from path [" + pPath + "] is null");
    }
    
    public PrefabHandle(string pPath, IInstantiator pInstantiator)
    {
        m_prefab = Resources.Load<GameObject>(pPath);
        if(m_prefab == null)
            throw new NullReferenceException("Prefab load from path [" + pPath + "] is null");
        
        // Set only after the load succeeds. This constructor never uses the global provider.
        m_instantiator = pInstantiator;
    }
        
    public GameObject Instantiate()
    {
        return m_instantiator.Instantiate(m_prefab, Vector3.zero, null);
    }
    
    public GameObject Instantiate(Vector3 pPosition)
    {
        return m_instantiator.Instantiate(m_prefab, pPosition, null);
    }
    
    public GameObject Instantiate(Transform pTransform)
    {
        // With DefaultInstantiator, the zero position is ignored once a parent is given.
        return m_instantiator.Instantiate(m_prefab, Vector3.zero, pTransform);
    }

    /// <summary>
    /// GetComponent returns null when the new instance has no T, but the instance is still created.
    /// </summary>
    public T Instantiate<T>() where  T : Component
    {
        return m_instantiator.Instantiate(m_prefab, Vector3.zero, null).GetComponent<T>();
    }
    
    public T Instantiate<T>(Vector3 pPosition) where  T : Component
    {
        return m_instantiator.Instantiate(m_prefab, pPosition, null).GetComponent<T>();
    }
    
    public T Instantiate<T>(Transform pTransform) where  T : Component
    {
        return m_instantiator.Instantiate(m_prefab, Vector3.zero, pTransform).GetComponent<T>();
    }
}
