/*
 * Marks a spawned object with the day it belongs to. The static spawner loads a prefab from
 * Resources, binds the day, and then places the object.
 */
using UnityEngine;

public class DayBlockingObject : MonoBehaviour
{
    [SerializeField] private int m_targetDay;
    public int TargetDay => m_targetDay;

    public void BindDay(int pDate)
    {
        m_targetDay = pDate;
    }

    public static void SpawnDayBlock(string pPrefab, int pDate, Vector3 pPosition)
    {
        DayBlockingObject dayBlocking = Instantiate(Resources.Load<DayBlockingObject>(pPrefab));
        dayBlocking.BindDay(pDate);
        dayBlocking.transform.position = pPosition;
    }
}
