/*
 * One item slot: Bind stores the item data and loads its sprite by ID, BindedItem reports that ID,
 * and Show and Hide toggle the CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemHolder : MonoBehaviour
{
    [SerializeField]private Image m_itemImage;

    private CanvasGroup m_canvasGroup;
    private ItemData m_data;

    public int BindedItem => m_data.ID;
    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }


    public void Bind(ItemData pData)
    {
        m_data = pData;
        m_itemImage.sprite = GameSpriteLoader.LoadItemSprite(m_data.ID);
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
