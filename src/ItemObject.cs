/*
 * Networked pickup whose item ID is broadcast to all clients; each client looks up the item data
 * and sprite locally. Consuming it asks the owner to destroy it over the network.
 */
using UnityEngine;
using Photon.Pun;
using DependencyInjection;

public class ItemObject : MonoBehaviour
{
    ItemData m_data;
    SpriteRenderer m_spriteRenderer;
    SpriteMask m_spriteMask;
    PhotonView m_photonView;

    public ItemData Data => m_data;

    private void Awake()
    {
        m_photonView = GetComponent<PhotonView>();
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_spriteMask = GetComponent<SpriteMask>();
    }

    public void Bind(ItemData pData)
    {
        m_data = pData;
        // Only the ID travels. The buffered RPC also reaches clients who join later, and each
        // client rebuilds m_data from the item factory.
        m_photonView.RPC("RPCBind", RpcTarget.AllBufferedViaServer, m_data.ID);
    }

    public void OnConsume()
    {
        m_photonView.RPC("RPCDestroy", RpcTarget.AllBufferedViaServer);
    }

    [PunRPC]
    void RPCBind(int pID)
    {
        m_data = ServiceProvider.Global.GetService<IItemFactory>().GetItem(pID);
        Sprite sprite = GameSpriteLoader.LoadItemSprite(pID);
        m_spriteRenderer.sprite = sprite;
        m_spriteMask.sprite = sprite;
    }

    [PunRPC]
    void RPCDestroy()
    {
        // Every client receives the RPC, but only the owner calls PhotonNetwork.Destroy, which
        // removes the object for all clients.
        if (!m_photonView.IsMine) { return; }
        PhotonNetwork.Destroy(gameObject);
    }
}
