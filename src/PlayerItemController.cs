/*
 * Keeps the items installed on the player and publishes the list through an emitter whenever one
 * is added. Guns and items that are not installed on the player are accepted without being
 * recorded. Any other item is refused once the number held with the same ID reaches MaxStack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

public class PlayerItemController : MonoBehaviour
{
    private List<ItemData>  m_currentItemData;
    private Emitter<IEnumerable<ItemData>> m_itemDataEmitter;

    private void Awake()
    {
        m_currentItemData   = new List<ItemData>();
        m_itemDataEmitter   = new Emitter<IEnumerable<ItemData>>(m_currentItemData);
    }

    public bool AddItem(ItemData pData)
    {
        if (!pData.InstallPlayer || pData.IsGun)
            return true;

        var duplicateCount = m_currentItemData.Count(data => data.ID == pData.ID);
        Debug.Log($"{duplicateCount} / {pData.MaxStack}");
        // Example: with MaxStack 2 and two already held, a third copy is refused.
        if (duplicateCount >= pData.MaxStack)
            return false;

        m_currentItemData.Add(pData);
        m_itemDataEmitter.SetValue(m_currentItemData);
        return true;
    }

    public IEmittable<IEnumerable<ItemData>> ItemDataEmitter => m_itemDataEmitter;
}
