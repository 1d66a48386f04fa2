/*
 * Adds and removes quests by ID on top of a state store and a factory, and reports changes as
 * QuestUpdateEvent values. Add and Remove queue an event at once. PollEvent later hands out those
 * queued events first and then asks every current quest for its own update. Saving and loading go
 * straight to the state store, and the factory is passed along so saved quests can be rebuilt by
 * ID.
 */
using System.Collections.Generic;
using System.Linq;

public struct QuestUpdateEvent
{
    public IQuest Quest { get; }
    public QuestUpdateEventType Type { get; }

    public QuestUpdateEvent(IQuest Quest, QuestUpdateEventType Type)
    {
        this.Quest = Quest;
        this.Type = Type;
    }
}


public class QuestController : ISerializable
{
    readonly IQuestStateController m_state;
    readonly IQuestFactory m_factory;
    Queue<QuestUpdateEvent> m_eventQueue;
    public QuestController(IQuestStateController pState, IQuestFactory pFactory)
    {
        m_state = pState;
        m_factory = pFactory;
        m_eventQueue = new Queue<QuestUpdateEvent>();
    }

    public IEnumerable<IQuest> Quests => m_state.GetCurrentQuests();
    public void Add(int pID)
    {
        var quest = m_factory.CreateQuest(pID);
        m_state.AddQuest(quest);
        // The event is queued before Enable, so it comes out of the next PollEvent.
        m_eventQueue.Enqueue(new QuestUpdateEvent(quest, QuestUpdateEventType.Add));
        quest.Enable();
    }

    public bool TryGet(out IQuest quest, int pID)
    {
        quest = m_state.GetQuest(pID);
        if (quest == null)
        {
            return false;
        }
        return true;
    }

    public void Remove(int pID)
    {
        var quest = m_state.GetQuest(pID);
        m_state.RemoveQuest(quest);
        m_eventQueue.Enqueue(new QuestUpdateEvent(quest, QuestUpdateEventType.Remove));
        quest.Disable();
    }

    /// <summary>
    /// This is an iterator: nothing is dequeued or polled until the result is enumerated, and each
    /// quest's PollEvent runs once per full enumeration.
    /// </summary>
    public IEnumerable<QuestUpdateEvent> PollEvent()
    {
        while (m_eventQueue.Any())
        {
            yield return m_eventQueue.Dequeue();
        }
        // With DefaultQuestStateController this walks the live list, so adding or removing quests
        // during the enumeration makes the list enumerator throw.
        foreach (var quest in m_state.GetCurrentQuests())
        {
            var type = quest.PollEvent();
            // Quests that report None produce no event.
            if (type != QuestUpdateEventType.None)
            {
                yield return new QuestUpdateEvent(quest, type);
            }
        }
    }

    public void Serialize(ISerializeWriter pWriter)
    {
        m_state.Serialize(pWriter);
    }

    public void Deserialize(ISerializeReader pReader)
    {
        m_state.Deserialize(pReader, m_factory);
    }
}
