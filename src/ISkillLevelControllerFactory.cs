/// <summary>
/// Makes a level controller per skill ID; SkillSet calls it once per slot.
/// </summary>
public interface ISkillLevelControllerFactory
{
    ISkillLevelController Create(int pId);
}
