/*
 * Registers as a receiver of GameTimeState messages.
 */
using UnityEngine;

public class DemoTimeIndicator : MonoBehaviour, IReceiver<GameTimeState>
{
    public void OnReceive(GameTimeState message)
    {
        
    }
}
