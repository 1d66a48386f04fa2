/*
 * Shows a world item's sprite, name, description and max stack at the item's position, toggled
 * through its CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDisplay : MonoBehaviour, IItemDisplay
{
    public ItemObject Binded => m_object;
    [SerializeField] private Image m_itemImage;
    [SerializeField] private Text m_itemName;
    [SerializeField] private Text m_itemInfo;
    [SerializeField] private Text m_maxStack;

    private CanvasGroup m_canvasGroup;
    private ItemObject m_object;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Bind(ItemObject pObject)
    {
        // Binding the same object again returns early, which skips the sprite load and text
        // lookups.
        if(m_object == pObject)
            return;

        m_object = pObject;
        m_itemImage.sprite = GameSpriteLoader.LoadItemSprite(m_object.Data.ID);
        m_itemImage.SetNativeSize();
        var sizeDelta = m_itemImage.rectTransform.sizeDelta;
        // Keeps the sprite's aspect ratio but sets the size vector's length to 64: a native 100x50
        // becomes about 57.2x28.6.
        sizeDelta = sizeDelta.normalized * 64f;
        m_itemImage.rectTransform.sizeDelta = sizeDelta;
        // Copies the item's world position once; the display does not follow the item afterwards.
        transform.position = pObject.transform.position;
        m_itemName.text = GameTextLoader.Load(pObject.Data.NameID);
        m_itemInfo.text = GameTextLoader.Load(pObject.Data.InfoID);
        m_maxStack.text = pObject.Data.MaxStack.ToString();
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
