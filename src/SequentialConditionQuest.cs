/*
 * Runs a list of sub-quests as steps, one at a time, and presents the current step to the outside.
 * Only the current step is enabled. When PollEvent sees it cleared, it disables that step and
 * enables the next, until the last one clears the whole quest. The current index, -1 before any
 * step, is saved with every step's data so a load can resume at the same step.
 */
using System;
using System.Collections.Generic;

public class SequentialConditionQuest : IQuest, ISerializable
{
    List<IQuest> m_questConditions;
    int m_currentListeningQuestIndex;

    public SequentialConditionQuest(List<IQuest> pQuestConditions)
    {
        m_questConditions = pQuestConditions;
        // -1 means not started. GetQuestData, GetQuestState and PollEvent need a step, so they
        // must wait for Enable or for a load that restored one.
        m_currentListeningQuestIndex = -1;
    }
    public void Enable()
    {
        // Resuming on an index that is already set disables that step and then enables it again.
        ListenTo(m_currentListeningQuestIndex == -1 ? 0 : m_currentListeningQuestIndex);
    }

    public void Disable()
    {
        // Only the current step is listening, so it is the only one to disable.
        if (m_currentListeningQuestIndex != -1)
        {
            m_questConditions[m_currentListeningQuestIndex].Disable();
        }
    }

    public QuestData GetQuestData()
    {
        return m_questConditions[m_currentListeningQuestIndex].GetQuestData();
    }

    public QuestState GetQuestState()
    {
        return m_questConditions[m_currentListeningQuestIndex].GetQuestState();
    }

    public bool IsConditionCleared()
    {
        // Every step must be cleared, not just the current one; an empty list counts as cleared.
        foreach (var condition in m_questConditions)
        {
            if (!condition.IsConditionCleared())
            {
                return false;
            }
        }
        return true;
    }

    public void Serialize(ISerializeWriter pWriter)
    {
        // The index is written first, then each step in list order. Deserialize reads in the same
        // order, so the step list must match the one that was saved.
        pWriter.WriteInt(m_currentListeningQuestIndex);
        foreach (var condition in m_questConditions)
        {
            condition.Serialize(pWriter);
        }
    }

    /// <summary>
    /// The step is restored but not enabled; Enable turns listening back on at that step.
    /// </summary>
    public void Deserialize(ISerializeReader pReader)
    {
        m_currentListeningQuestIndex = pReader.ReadInt();
        foreach (var condition in m_questConditions)
        {
            condition.Deserialize(pReader);
        }
    }

    void ListenTo(int pIndex)
    {
        if (m_currentListeningQuestIndex != -1)
        {
            m_questConditions[m_currentListeningQuestIndex].Disable();
        }
        m_questConditions[pIndex].Enable();
        m_currentListeningQuestIndex = pIndex;
    }

    public QuestUpdateEventType PollEvent()
    {
        var status = m_questConditions[m_currentListeningQuestIndex].PollEvent();
        if (status == QuestUpdateEventType.QuestClear)
        {
            // Clearing the last step clears the quest, which stays on that step; any other step
            // hands listening on to the next one.
            if (m_currentListeningQuestIndex + 1 == m_questConditions.Count)
            {
                return QuestUpdateEventType.QuestClear;
            }
            // With 3 steps, clearing step 0 moves listening to step 1 and reports Update; the new
            // step is first polled on the next call.
            ListenTo(m_currentListeningQuestIndex + 1);
            return QuestUpdateEventType.Update;
        }
        return status;
    }
}
