/// <summary>
/// Quest category with two values, Story and Etc.
/// </summary>
public enum QuestType
{
    Story,
    Etc,
}
