/// <summary>
/// Keeps per-key skill levels and a mode; SkillCast asks it for a new provider on each cast
/// attempt.
/// </summary>
public interface ISkillLevelController
{
    void SetMode(string pMode);

    ReadonlySkillValueInfo GetValueInfo(string pKey);
    void SetValueLevel(string pKey, int pLevel);

    ISkillValueProvider CreateProvider();
}
