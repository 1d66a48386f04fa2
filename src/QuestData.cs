/*
 * Quest description record: ID, name, lore text and quest type.
 */
using UnityEngine;

public struct QuestData
{
    public int ID;
    public string Name;
    public string Lore;
    public QuestType Type;
}
