/*
 * On the owning client, tracks the item objects the player's trigger overlaps, picks the nearest
 * one each frame as the current item, and shows or hides the item display for it. Pressing E while
 * alive passes the current item to PlayerController.AddItem, and the world object is consumed only
 * when that call returns true.
 */
using System.Collections.Generic;
using DependencyInjection;
using Photon.Pun;
using UnityEngine;

public class PlayerItemInteractor : MonoBehaviour
{
    private PhotonView m_photonView;
    private ItemObject m_currentItemObject;
    private PlayerController m_playerController;
    private List<ItemObject> m_interactableItems;

    //Network 초기화
    private void Awake()
    {
        m_photonView = GetComponent<PhotonView>();
        m_interactableItems = new List<ItemObject>();
        m_playerController = GetComponent<PlayerController>();
    }
    
    private void Update()
    {
        if (!m_photonView.IsMine)
            return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            // The item used here is the nearest one chosen in the previous frame, because the
            // selection below runs after this check.
            if(m_currentItemObject != null && !m_playerController.IsDead)
            {
                var itemDisplay     = ServiceProvider.Global.GetService<IItemDisplay>();
                // The display is hidden first if it is bound to the item about to be picked up.
                if (itemDisplay.Binded == m_currentItemObject)
                {
                    itemDisplay.Hide();
                }

                if (m_currentItemObject != null && m_playerController.AddItem(m_currentItemObject.Data))
                {
                    m_currentItemObject.OnConsume();
                }
            }
        }

        // The large starting distance lets any item in range win the first comparison.
        var closestItemDistance     = 999999f;
        ItemObject closestItem      = null;
        foreach (var item in m_interactableItems)
        {
            var distance            = Vector2.Distance(item.transform.position, transform.position);
            if(distance < closestItemDistance)
            {
                closestItemDistance = distance;
                closestItem         = item;
            }
        }

        // Becomes null when no items are in range, which hides the display below.
        m_currentItemObject = closestItem;

        if(closestItem != null)
        {
            // Show and Bind are called every frame while an item is nearest.
            ShowUI(closestItem);
        }
        else
        {
            HideUI();
        }
    }

    private void ShowUI(ItemObject pItemObject)
    {
        var itemDisplay     = ServiceProvider.Global.GetService<IItemDisplay>();
        itemDisplay.Show();
        itemDisplay.Bind(pItemObject);
    }

    private void HideUI()
    {
        var itemDisplay     = ServiceProvider.Global.GetService<IItemDisplay>();
        itemDisplay.Hide();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Item"))
            return;

        // Remote copies keep no item list and show no display.
        if (!m_photonView.IsMine)
            return;

        var playerItem  = collision.GetComponent<ItemObject>();
        m_interactableItems.Add(playerItem);
        ShowUI(playerItem);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.CompareTag("Item"))
            return;

        if (!m_photonView.IsMine)
            return;

        if (collision == null)
            return;

        var playerItem  = collision.GetComponent<ItemObject>();
        m_interactableItems.Remove(playerItem);

        // Leaving an item that is not the current one keeps the display as it is. The next Update
        // picks the nearest item again anyway.
        if (playerItem != m_currentItemObject)
            return;

        HideUI();
    }
}
