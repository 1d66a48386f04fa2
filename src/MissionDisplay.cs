/*
 * Shows a world mission's title, info and reward at the mission object's position.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionDisplay : MonoBehaviour, IMissionDisplay
{
    public MissionObject Binded => m_object;

    [SerializeField] private Text m_missionName;
    [SerializeField] private Text m_missionInfo;
    [SerializeField] private Text m_missionReward;

    private MissionObject m_object;
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Bind(MissionObject pObject)
    {
        // Unlike ItemDisplay, binding the same object again still refreshes every field.
        m_object = pObject;
        // Copies the position once; the display does not follow the object afterwards.
        transform.position = pObject.transform.position;
        m_missionName.text = GameTextLoader.Load(m_object.Data.TitleID);
        m_missionInfo.text = GameTextLoader.Load(m_object.Data.InfoID);
        // Gun rewards are shown as a placeholder instead of a value.
        if(m_object.Data.IsRewardGun)
        {
            m_missionReward.text = "???";
        }
        else
        {
            m_missionReward.text = m_object.Data.Reward.ToString();
        }
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
    }

    public void Show()
    {
        m_canvasGroup.Show();
    }
}
