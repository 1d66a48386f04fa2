/// <summary>
/// Builds the four cast slots, basic attack and three skills, from four skill IDs.
/// </summary>
public struct SkillSet
{
    public SkillCast BasicAttack { get; }
    public SkillCast Skill1 { get; }
    public SkillCast Skill2 { get; }
    public SkillCast Skill3 { get; }

    public SkillSet(
        int pBasicAttack,
        int pSkill1, 
        int pSkill2, 
        int pSkill3, 
        ISkillLogicFactory pLogicFactory,
        ISkillLevelControllerFactory pControllerFactory
    )
    {
        // Each slot passes its ID to both factories, so logic and controller share one ID;
        // repeated IDs across slots just mean repeated Create calls.
        BasicAttack = new SkillCast(pLogicFactory.Create(pBasicAttack), pControllerFactory.Create(pBasicAttack));
        Skill1 = new SkillCast(pLogicFactory.Create(pSkill1), pControllerFactory.Create(pSkill1));
        Skill2 = new SkillCast(pLogicFactory.Create(pSkill2), pControllerFactory.Create(pSkill2));
        Skill3 = new SkillCast(pLogicFactory.Create(pSkill3), pControllerFactory.Create(pSkill3));
    }  
}
