/*
 * Tracks current quests through add, lookup by ID and removal, and saves or loads them, rebuilding
 * quests through a factory on load.
 */
using System.Collections.Generic;

public interface IQuestStateController
{
    IEnumerable<IQuest> GetCurrentQuests();

    void AddQuest(IQuest pQuest);
    IQuest GetQuest(int pID);
    void RemoveQuest(IQuest pQuest);


    void Serialize(ISerializeWriter pWriter);
    void Deserialize(ISerializeReader pReader, IQuestFactory pFactory);
}
