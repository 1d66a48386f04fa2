/*
 * Spawns an item as a Photon room object at a position and binds it to item data that the global
 * item factory looks up by ID.
 */
using Photon.Pun;
using UnityEngine;

public static class ItemUtility
{
    public static ItemObject SpawnItem(Vector2 pPosition, int pID)
    {
        GameObject obj = PhotonNetwork.InstantiateRoomObject(PrefabPath.Item, pPosition, Quaternion.identity);
        ItemObject itemObject = obj.GetComponent<ItemObject>();
        itemObject.Bind(DependencyInjection.ServiceProvider.Global.GetService<IItemFactory>().GetItem(pID));
        return itemObject;
    }
}
