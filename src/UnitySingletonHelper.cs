using UnityEngine;

/// <summary>
/// 유니티의 MonoBehaviour상속 클래스의 Singleton 인스턴스를 관리하는 헬퍼
/// </summary>
public static class UnitySingletonHelper<T> where T : MonoBehaviour
{
    /// <summary>
    /// Shared by all three getters, so the first method called decides whether the instance
    /// survives scene loads.
    /// </summary>
    private static T m_instance;

    /// <summary>
    /// 생성되어 있는 인스턴스가 없으면 Scene에서 검색하고 그것도 없으면 새로 생성하여 반환
    /// </summary>
    public static T Get()
    {
        //확실히 유일함
        if (m_instance == null)
        {
            m_instance = GameObject.FindObjectOfType<T>();
            if (m_instance == null)
            {
                // The object name is the literal text "T Singleton", not the type name.
                m_instance = new GameObject("T Singleton").AddComponent<T>();
            }
        }
        return m_instance;
    }

    /// <summary>
    /// 생성되어 있는 인스턴스가 없으면 Scene에서 검색
    /// </summary>
    public static T GetOrFind()
    {
        //유일성을 보장할 수 없음
        if (m_instance == null)
        {
            // May return null, because it never creates an instance.
            m_instance = GameObject.FindObjectOfType<T>();
        }
        return m_instance;
    }

    /// <summary>
    /// 생성되어 있는 인스턴스가 없으면 Scene에서 검색하고 그것도 없으면 새로 생성하여 반환, 생성된 인스턴스는 Scene에 영구보존
    /// </summary>
    public static T GetIndestructible()
    {
        if (m_instance == null)
        {
            m_instance = GameObject.FindObjectOfType<T>();
            if (m_instance == null)
            {
                GameObject gameObject = new GameObject("T Singleton");
                m_instance = gameObject.AddComponent<T>();
                // Only a newly created object is kept across loads. An instance found in the scene
                // is not.
                GameObject.DontDestroyOnLoad(gameObject);
            }
        }
        return m_instance;
    }
}
