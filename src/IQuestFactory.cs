/// <summary>
/// Builds a quest object from an integer ID.
/// </summary>
public interface IQuestFactory
{
    IQuest CreateQuest(int pID);
}
