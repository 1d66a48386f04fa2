/*
 * Describes a popup as a text plus optional positive and negative buttons and shows it with a
 * horizontal scale animation. PopupModel is an immutable value chosen by constructor; Popup keeps
 * the last shown model so its buttons run that model's actions. Showing kills any running tween,
 * which also drops a pending hide's completion, so a popup opened while another is closing stays
 * open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public struct PopupModel
{
    public PopupModel(string text, System.Action pPositive, System.Action pNegative)
    {
        Text                = text;
        Positive            = pPositive;
        Negative            = pNegative;
        UseNegativeButton   = true;
        UsePositiveButton   = true;
    }

    /// <summary>
    /// Only the positive button shows; the negative action is a no-op so calling it is harmless.
    /// </summary>
    public PopupModel(string text, System.Action pPositive)
    {
        Text                = text;
        Positive            = pPositive;
        Negative            = () => {};
        UseNegativeButton   = false;
        UsePositiveButton   = true;
    }

    /// <summary>
    /// No buttons show, and both actions are no-ops.
    /// </summary>
    public PopupModel(string text)
    {
        Text                = text;
        Positive            = () => {};
        Negative            = () => {};
        UseNegativeButton   = false;
        UsePositiveButton   = false;
    }

    public string Text { get; }
    public System.Action Positive { get; }
    public System.Action Negative { get; }
    public bool UsePositiveButton { get; }
    public bool UseNegativeButton { get; }
}

public class Popup : MonoBehaviour
{
    [SerializeField] private GameObject m_popupHolder;
    [SerializeField] private Text m_popupText;
    [SerializeField] private Button m_positiveButton;
    [SerializeField] private Button m_negativeButton;

    private CanvasGroup m_popupGroup;
    private PopupModel m_model;

    void Awake()
    {
        m_popupGroup = GetComponent<CanvasGroup>();
        m_positiveButton.onClick.AddListener(OnPositive);
        m_negativeButton.onClick.AddListener(OnNegative);
    }

    public void ShowPopup(PopupModel pModel)
    {
        m_popupGroup.Show();
        m_popupHolder.transform.DOKill();
        // Starts collapsed on the x axis and widens to full size over 0.3 seconds.
        m_popupHolder.transform.localScale = new Vector3(0, 1, 1);
        m_popupHolder.transform.DOScaleX(1, 0.3f);
        m_popupText.text = pModel.Text;
        m_model = pModel;

        m_positiveButton.gameObject.SetActive(pModel.UsePositiveButton);
        m_negativeButton.gameObject.SetActive(pModel.UseNegativeButton);
    }

    public void HidePopup()
    {
        // Input is blocked at once, while the group is hidden only after the 0.3 second shrink
        // completes.
        m_popupGroup.interactable = false;
        m_popupHolder.transform.DOKill();
        m_popupHolder.transform.localScale = new Vector3(1, 1, 1);
        m_popupHolder.transform.DOScaleX(0, 0.3f).OnComplete(()=>{
            m_popupGroup.Hide();
        });
    }

    private void OnPositive()
    {
        // The popup starts closing before the action runs, so an action that opens another popup
        // cancels the close.
        HidePopup();
        m_model.Positive();
    }

    private void OnNegative()
    {
        HidePopup();
        m_model.Negative();
    }
}
