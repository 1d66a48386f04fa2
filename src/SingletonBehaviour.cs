/*
 * Finds and caches an existing scene object of type T. When none exists it logs the type name and
 * returns null, and the next call searches again.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;
    public static T GetInstance()
    {
        if (m_instance == null)
        {
            T obj = FindObjectOfType<T>();
            if (obj == null)
            {
                Debug.Log(typeof(T).Name + " not found");
                return null;
            }
            else m_instance = obj;
        }
        return m_instance;
    }
}
