/*
 * Holds the fields of an item definition, which are set only in the constructor, and pairs an
 * item's data with the PlayerStatDecorator attached to it. Both types expose get-only properties,
 * so their values stay fixed after construction.
 */
using UnityEngine;

public struct ItemData
{
    public int ID { get; }
    public bool InstallPlayer { get; }
    public int NameID { get; }
    public int InfoID { get; }
    public bool IsGun { get; }
    public int MaxStack { get; }

    public ItemData(int pID, bool pInstallPlayer, int pNameID, int pInfoID, bool pIsGun, int pMaxStack)
    {
        ID = pID;
        InstallPlayer = pInstallPlayer;
        NameID = pNameID;
        InfoID = pInfoID;
        IsGun = pIsGun;
        MaxStack = pMaxStack;
    }
}

public class ItemDecorator
{
    public ItemData Data { get; }
    public PlayerStatDecorator Decorator { get; }

    public ItemDecorator(ItemData pData, PlayerStatDecorator pDecorator)
    {
        Data = pData;
        Decorator = pDecorator;
    }
}
