/*
 * A PUN prefab pool. Ids registered with AssignPooled get a SimpleObjectPool that creates 30
 * inactive instances up front, and every other id goes to DefaultPool. Pooled instances carry the
 * prefab id as their name, and Destroy uses that name to send an object back to its pool. Get
 * reuses queued instances and creates a new one when the queue is empty.
 */
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SimpleObjectPool
{
    /// <summary>
    /// Number of instances created when each pool is made.
    /// </summary>
    private const int PREPARE_COUNT = 30;

    GameObject m_prefab;
    GameObject m_poolHolder;
    string m_name;

    /// <summary>
    /// Instances ready to hand out; m_activated holds the ones currently handed out.
    /// </summary>
    Queue<GameObject> m_disabled;
    HashSet<GameObject> m_activated;

    public SimpleObjectPool(string pName, GameObject pPrefab)
    {
        m_name = pName;
        m_prefab = pPrefab;

        m_disabled = new Queue<GameObject>();
        m_activated = new HashSet<GameObject>();

        // Every instance is a child of this holder, so destroying it destroys them all.
        m_poolHolder = new GameObject(pPrefab.name + " Pool");

        for (int i = 0; i < PREPARE_COUNT; ++i)
        {
            var instance = GameObject.Instantiate(m_prefab, m_poolHolder.transform);
            instance.name = m_name;
            instance.SetActive(false);
            m_disabled.Enqueue(instance);
        }
    }

    /// <summary>
    /// 풀에 속한 오브젝트를 모두 파괴합니다
    /// </summary>
    public void DestroyPool()
    {
        GameObject.Destroy(m_poolHolder);
        m_disabled.Clear();

        m_prefab = null;
        m_poolHolder = null;

        foreach (var instance in m_activated)
        {
            GameObject.Destroy(instance);
        }

        m_activated.Clear();
        // After this the pool has no prefab, holder or set, so it cannot be used again.
        m_activated = null;
    }

    private GameObject Instantiate()
    {
        // Used when the queue is empty; the new instance is tracked as handed out.
        var instance = GameObject.Instantiate(m_prefab, m_poolHolder.transform);
        instance.name = m_name;
        instance.SetActive(false);
        m_activated.Add(instance);

        return instance;
    }

    public GameObject Get()
    {
        if (m_disabled.Any() == false)
        {
            Debug.Log("Pooling!!");
            return Instantiate();
        }

        var instance = m_disabled.Dequeue();
        // Queued instances that were destroyed elsewhere compare equal to null in Unity and are
        // skipped.
        while (instance == null)
        {
            if (m_disabled.Any() == false)
            {
                return Instantiate();
            }
            instance = m_disabled.Dequeue();
        }


        instance.name = m_name;
        // Handed out inactive, as PUN expects from a prefab pool, because it activates objects
        // itself.
        instance.SetActive(false);
        m_activated.Add(instance);

        return instance;
    }

    public void Return(GameObject pGameObject)
    {
        m_disabled.Enqueue(pGameObject);
        m_activated.Remove(pGameObject);
        // The renamed object no longer matches its pool's key, until Get restores the name.
        pGameObject.name = m_name + ".disabled";
    }
}

public class PhotonObjectPool : IPunPrefabPool
{
    Dictionary<string, SimpleObjectPool> m_poolByName;
    DefaultPool m_defaultPool;

    public PhotonObjectPool()
    {
        m_poolByName = new Dictionary<string, SimpleObjectPool>();
        m_defaultPool = new DefaultPool();
    }

    public PhotonObjectPool AssignPooled(string pName)
    {
        var prefab = Resources.Load<GameObject>(pName);
        // Returns the same pool object, so several prefab names can be registered in one chained
        // call.
        m_poolByName[pName] = new SimpleObjectPool(pName, prefab);

        return this;
    }

    public void Destroy(GameObject gameObject)
    {
        // Works because pooled instances are named with their pool's key; all other objects go to
        // DefaultPool.
        if (m_poolByName.TryGetValue(gameObject.name, out var pool) == true)
        {
            pool.Return(gameObject);
        }
        else
        {
            m_defaultPool.Destroy(gameObject);
        }
    }

    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
    {
        if (m_poolByName.TryGetValue(prefabId, out var pool) == true)
        {
            var instance = pool.Get();
            instance.transform.position = position;
            instance.transform.rotation = rotation;

            return instance;
        }
        else
        {
            return m_defaultPool.Instantiate(prefabId, position, rotation);
        }
    }
}
