/*
 * Draws a PlayerState onto whichever UI parts are assigned: a health fill and text, the name, the
 * number with a "P" prefix, a row of hunger bars and a state sprite. Each hunger bar holds two
 * points, using sprite 0 for full, 1 for half and 2 for empty, so m_hungerSprites needs at least
 * three entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStateDisplay : MonoBehaviour
{
    [SerializeField] private Image m_healthFillImage;
    [SerializeField] private Text m_healthFillText;
    [SerializeField] private Text m_nickNameText;
    [SerializeField] private Text m_idText;
    [SerializeField] private Image m_stateImage;
    [SerializeField] private Image[] m_hungerBarImages;
    [SerializeField] private Sprite[] m_hungerSprites;
    private CanvasGroup m_canvasGroup;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Bind(PlayerState pState)
    {
        // Each part goes through Unity's null test, so any unassigned field is skipped.
        if (m_healthFillImage)
        {
            // Max health of zero or less divides by 1 instead; 30 of 120 fills 0.25.
            m_healthFillImage.fillAmount = (float)pState.Health / (pState.MaxHealth <= 0 ? 1 : pState.MaxHealth);
        }
        if (m_healthFillText)
        {
            m_healthFillText.text = string.Format("{0} / {1}", pState.Health, pState.MaxHealth);
        }
        if (m_nickNameText)
        {
            m_nickNameText.text = pState.Name;
        }
        if (m_idText)
        {
            m_idText.text = "P" + pState.PlayerNo;
        }
        if (m_hungerBarImages != null && m_hungerBarImages.Length > 0)
        {
            int current = 0;

            // Negative hunger counts as no full bar, so every bar shows as empty.
            var fullCount = Mathf.Max(pState.Hunger / 2, 0);
            // Example with five bars: hunger 7 gives three full, one half and one empty, while
            // hunger 11 fills all five and skips the half because the bounds checks stop at the
            // last bar.
            for (int i = 0; i < fullCount; i++)
            {
                if (i < m_hungerBarImages.Length)
                {
                    m_hungerBarImages[i].sprite = m_hungerSprites[0];
                }
            }
            current += fullCount;

            // An odd hunger gives one half bar; a negative one gives -1 here and is not odd.
            if (pState.Hunger % 2 == 1 && current < m_hungerBarImages.Length)
            {
                m_hungerBarImages[current].sprite = m_hungerSprites[1];
                current++;
            }

            for (int i = current; i < m_hungerBarImages.Length; i++)
            {
                if (i < m_hungerBarImages.Length)
                {
                    m_hungerBarImages[i].sprite = m_hungerSprites[2];
                }
            }
        }
        if (m_stateImage)
        {
            m_stateImage.sprite = GameSpriteLoader.LoadStateSprite(pState.PlayerAnimationIndex, pState.IsDead);
            // Resizes the image to the size of the loaded sprite.
            m_stateImage.SetNativeSize();
        }
    }

    public void Show()
    {
        m_canvasGroup.Show(1);
    }

    public void Hide()
    {
        m_canvasGroup.Hide(1);
    }
}
