/*
 * One transaction row in the day result list. Bind fills the icon, the name and the amount as
 * plain integer text. Show and Hide switch both visibility and layout participation, so the row
 * appears or drops out of the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransactionDisplay : MonoBehaviour
{
    [SerializeField] private Image m_iconImage;
    [SerializeField] private Text m_nameText;
    [SerializeField] private Text m_amountText;

    private CanvasGroup m_canvasGroup;
    private LayoutElement m_layoutElement;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_layoutElement = GetComponent<LayoutElement>();
    }

    public void Show()
    {
        m_canvasGroup.Show(1);
        m_layoutElement.ignoreLayout = false;
    }

    public void Hide()
    {
        m_canvasGroup.Hide(1);
        // When layout is ignored, the parent layout group leaves no gap for the hidden row.
        m_layoutElement.ignoreLayout = true;
    }

    public void Bind(Transaction pTransaction)
    {
        m_iconImage.sprite = GameSpriteLoader.LoadIcon(pTransaction.Icon);
        m_nameText.text = pTransaction.Name;
        m_amountText.text = pTransaction.Amount.ToString();
    }
}
