/*
 * Gives each MonoBehaviour type T one instance, created on first call on a new GameObject that is
 * kept across scene loads; existing scene objects are never searched.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;
    public static T GetInstance()
    {
        if (m_instance == null)
        {
            GameObject gameObject = new GameObject();
            gameObject.name = typeof(T).Name + "(Singleton)";
            m_instance = gameObject.AddComponent<T>();
            DontDestroyOnLoad(gameObject);
        }
        return m_instance;
    }
}
