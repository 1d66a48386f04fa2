/*
 * Immutable pair of an item ID and an amount, both set only by the constructor.
 */
using UnityEngine;

public struct ItemSpawnData
{
    public int ID
    {
        get; 
    }

    public int Amount
    {
        get;
    }

    public ItemSpawnData(int pId, int pAmount)
    {
        ID = pId;
        Amount = pAmount;
    }
}
