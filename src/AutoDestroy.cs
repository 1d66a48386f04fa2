/*
 * Destroys its GameObject m_time seconds after Awake; a delay of 0 destroys it at the end of the
 * frame.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    [SerializeField] private float m_time;
    
    private void Awake()
    {
        Destroy(gameObject, m_time);
    }
}
