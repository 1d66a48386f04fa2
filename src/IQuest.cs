/// <summary>
/// Serializable quest contract: enable or disable, data and state access, event polling and a clear
/// check.
/// </summary>
public interface IQuest : ISerializable
{   
    void Enable();
    void Disable();

    QuestData GetQuestData();
    QuestState GetQuestState();

    QuestUpdateEventType PollEvent();
    bool IsConditionCleared();
}
