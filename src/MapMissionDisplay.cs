/*
 * One mission entry in the map list: title, info, reward and a button that asks the map presenter
 * to highlight that mission's location.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMissionDisplay : MonoBehaviour
{
    [SerializeField] private Text m_nameText;
    [SerializeField] private Text m_rewardText;
    [SerializeField] private Text m_infoText;
    [SerializeField] private Button m_locateButton;
    
    private CanvasGroup m_canvasGroup;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Bind(MissionData pData, IMapPresenter pPresenter)
    {
        m_nameText.text   = GameTextLoader.Load(pData.MobileTitleID);
        m_infoText.text   = GameTextLoader.Load(pData.MobileInfoID);
        // Gun rewards are hidden behind a placeholder instead of showing their value.
        if(pData.IsRewardGun)
        {
            m_rewardText.text = "???";
        }
        else
        {
            m_rewardText.text = pData.Reward.ToString();
        }
        // Clearing listeners first leaves one callback per button when an entry is rebound, aimed
        // at the latest mission ID.
        m_locateButton.onClick.RemoveAllListeners();
        m_locateButton.onClick.AddListener(()=> {
            pPresenter.OnShowLocate(pData.ID);
        });
    }

    public void Show()
    {
        m_canvasGroup.Show();
    }

    public void Hide()
    {
        m_canvasGroup.Hide();
    }
}
