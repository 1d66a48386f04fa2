/*
 * Quest progress snapshot: display text and whether it can be completed.
 */
using UnityEngine;

public struct QuestState
{
    public string StateText;
    public bool IsCompletable;
}
