/// <summary>
/// Pairs skill logic with its level controller; ticks the logic and forwards cast attempts to it.
/// </summary>
public struct SkillCast
{
    public ISkillLogic Logic { get;}
    public ISkillLevelController LevelController { get;}

    public SkillCast(ISkillLogic pSkill, ISkillLevelController pController)
    {
        Logic = pSkill;
        LevelController = pController;
    }

    public void Tick()
    {
        Logic.Tick();
    }

    public bool TryBeginCast(Entity pEntity, InputHandle pHandle, float pDamage)
    {
        // Each attempt asks the controller for a new provider and packs it with caster, input and
        // damage into a SkillCastModel.
        return Logic.TryBeginCast(
            new SkillCastModel(
                pEntity,
                pHandle,
                pDamage,
                LevelController.CreateProvider()
            )
        );
    }
    
}
