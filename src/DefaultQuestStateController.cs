/*
 * Keeps the active quests in a list and saves them as a stream: a count, then each quest's ID
 * followed by its own data, then a fixed check number. Deserialize reads in the same order and
 * rebuilds each quest through the factory by ID before that quest reads its data. The list is
 * swapped in only after the check number matches.
 */
using System.Collections.Generic;
using System.IO;

public class DefaultQuestStateController : IQuestStateController
{
    List<IQuest> m_quests;

    public DefaultQuestStateController()
    {
        m_quests = new List<IQuest>();
    }

    public void AddQuest(IQuest pQuest)
    {
        m_quests.Add(pQuest);
    }

    public IEnumerable<IQuest> GetCurrentQuests()
    {
        // The live list is returned, not a copy, so later adds and removes show through.
        return m_quests;
    }

    public IQuest GetQuest(int pID)
    {
        // Linear search that returns the first quest with that ID, or null if there is none.
        foreach (var quest in m_quests)
        {
            if (quest.GetQuestData().ID == pID)
            {
                return quest;
            }
        }
        return null;
    }

    public void RemoveQuest(IQuest pQuest)
    {
        m_quests.Remove(pQuest);
    }

    static readonly int CHECK_NUM = 58306;

    public void Serialize(ISerializeWriter pWriter)
    {
        var count = m_quests.Count;
        pWriter.WriteInt(count);
        foreach (var quest in m_quests)
        {
            pWriter.WriteInt(quest.GetQuestData().ID);
            quest.Serialize(pWriter);
        }
        pWriter.WriteInt(CHECK_NUM);
    }

    public void Deserialize(ISerializeReader pReader, IQuestFactory pFactory)
    {
        var quests = new List<IQuest>();
        var count = pReader.ReadInt();
        for (int i = 0; i < count; ++i)
        {
            var questID = pReader.ReadInt();
            var quest = pFactory.CreateQuest(questID);
            // The restored quests are not enabled here.
            quest.Deserialize(pReader);
            quests.Add(quest);
        }
        var checkNum = pReader.ReadInt();
        // A failed read leaves the current quests as they were.
        if (checkNum != CHECK_NUM)
        {
            throw new InvalidDataException($"check num is {checkNum}");
        }
        // Old quests are disabled before the list is replaced, so they stop listening.
        foreach (var item in m_quests)
        {
            item.Disable();
        }
        m_quests.Clear();
        m_quests.AddRange(quests);
    }
}
