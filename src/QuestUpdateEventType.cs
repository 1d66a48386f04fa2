/*
 * Kinds of quest change that IQuest.PollEvent reports, including None.
 */
using UnityEngine;

public enum QuestUpdateEventType
{
    None,
    Update,
    QuestClear,
    Add,
    Remove,
}
