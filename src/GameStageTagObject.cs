/*
 * Holds the stage tag by which GameStageObject finds this child object.
 */
using UnityEngine;

public class GameStageTagObject : MonoBehaviour
{
    [SerializeField] private GameStageTag m_gameTag;
    public GameStageTag GameTag => m_gameTag;

    public void SetTag(GameStageTag pTag)
    {
        m_gameTag = pTag;
    }
}
