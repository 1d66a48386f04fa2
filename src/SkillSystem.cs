using UnityEngine;

public class SkillSystem
{
    /// <summary>
    /// Skill Factory인 SkillDB와 관련있는 팩토리들
    /// skillLevelController는 복제원본을 각 스킬에 뿌리고, 스킬은 이를 복제해온다.
    /// 이 과정에서 level controller까지 복제하게 되고, provider는 여기서 만들어진다.
    /// skillset provider는 DB에서 가져온다.
    /// </summary>
    private readonly ISkillLogicFactory m_skillFactory;
    private readonly ISkillLevelControllerFactory m_skillLevelControllerFactory;
    private readonly ISkillsetProvider m_skillsetProvider;

    /// <summary>
    /// Index 0 is basic attack, 1 to 3 are Skill1 to Skill3; the same order is used by every array
    /// here.
    /// </summary>
    private Emitter<SkillStateData>[] m_skillEmitters;
    private Emitter<string>[] m_skillIDEmitters;

    public IEmittable<SkillStateData>[] SkillEmitters
    {
        get
        {
            return m_skillEmitters;
        }
    }

    public IEmittable<string>[] SkillIDEmitters
    {
        get
        {
            return m_skillIDEmitters;
        }
    }

    //스킬셋이 바뀌면 바로 빠르게 접근할 수 있어야ㅏ되고
    //변경은 아주 적게 일어난다.
    //생성자에서 바로 팩토리를 이용해서 만드는게 합리적이라고 생각했다.
    private SkillSet m_skillSet;

    public SkillSet Skills
    {
        get
        {
            return m_skillSet;
        }
    }

    public SkillSystem(
        ISkillLogicFactory pLogicFactory,
        ISkillLevelControllerFactory pControllerFactory,
        ISkillsetProvider pSkillsetProvider
    )
    {
        m_skillFactory = pLogicFactory;
        m_skillLevelControllerFactory = pControllerFactory;
        m_skillsetProvider = pSkillsetProvider;

        // Emitters exist before any skillset is loaded so listeners can subscribe right after
        // construction.
        m_skillEmitters = new Emitter<SkillStateData>[4];
        m_skillEmitters[0] = new Emitter<SkillStateData>(new SkillStateData(0, 0));
        m_skillEmitters[1] = new Emitter<SkillStateData>(new SkillStateData(0, 0));
        m_skillEmitters[2] = new Emitter<SkillStateData>(new SkillStateData(0, 0));
        m_skillEmitters[3] = new Emitter<SkillStateData>(new SkillStateData(0, 0));

        m_skillIDEmitters = new Emitter<string>[4];
        m_skillIDEmitters[0] = new Emitter<string>("");
        m_skillIDEmitters[1] = new Emitter<string>("");
        m_skillIDEmitters[2] = new Emitter<string>("");
        m_skillIDEmitters[3] = new Emitter<string>("");
    }

    /// <summary>
    /// SetSkillset must run first; before that the default SkillSet holds null logic and these
    /// calls throw.
    /// </summary>
    public void Tick()
    {
        m_skillSet.BasicAttack.Tick();
        m_skillSet.Skill1.Tick();
        m_skillSet.Skill2.Tick();
        m_skillSet.Skill3.Tick();

        // Published after all ticks so the snapshot reflects this frame's cooldown change.
        m_skillEmitters[0].SetValue(new SkillStateData(m_skillSet.BasicAttack.Logic.GetMaxCooldown(), m_skillSet.BasicAttack.Logic.GetLeftCooldown()));
        m_skillEmitters[1].SetValue(new SkillStateData(m_skillSet.Skill1.Logic.GetMaxCooldown(), m_skillSet.Skill1.Logic.GetLeftCooldown()));
        m_skillEmitters[2].SetValue(new SkillStateData(m_skillSet.Skill2.Logic.GetMaxCooldown(), m_skillSet.Skill2.Logic.GetLeftCooldown()));
        m_skillEmitters[3].SetValue(new SkillStateData(m_skillSet.Skill3.Logic.GetMaxCooldown(), m_skillSet.Skill3.Logic.GetLeftCooldown()));
    }

    /// <summary>
    /// Skillset을 바꾸면 skillset provider가 데이터 load해오고,
    /// skill factory에서 데이터를 조회해서 스킬셋 만든다.
    /// </summary>
    public void SetSkillset(int pSkillsetID)
    {
        var skillIDs = m_skillsetProvider.LoadSkillset(pSkillsetID);
        // Replaces the whole set, so cooldown state of previous skills is dropped.
        m_skillSet = new SkillSet(skillIDs.Item1, skillIDs.Item2, skillIDs.Item3, skillIDs.Item4, m_skillFactory, m_skillLevelControllerFactory);

        // IDs are published only after the new set is built, so listeners never see IDs without
        // matching skills.
        m_skillIDEmitters[0].SetValue(skillIDs.Item1.ToString());
        m_skillIDEmitters[1].SetValue(skillIDs.Item2.ToString());
        m_skillIDEmitters[2].SetValue(skillIDs.Item3.ToString());
        m_skillIDEmitters[3].SetValue(skillIDs.Item4.ToString());
    }

    /// <summary>
    /// InputHandle은 해당 스킬이 어떤 이유로 발동되었는지 충돌 레이어 판정에 관하여 정보를 가지게 된다.
    /// 충돌 레이어에 대한 정보는 이제 프로젝트 마다 Enum으로 선언되며, 게임 기획마다 탄에 충돌하는 레이어가 뫁이는거 고려하여 결정된다.
    /// </summary>
    public bool TryBeginCast(Entity pEntity, InputTypes pType, int pDamage)
    {
        // Movement inputs fall through to the basic attack, with an InputHandle carrying the
        // movement type.
        SkillCast currentCast = m_skillSet.BasicAttack;
        switch (pType)
        {
            case InputTypes.BasicAttack:
                currentCast = m_skillSet.BasicAttack;
                break;
            case InputTypes.Skill1:
                currentCast = m_skillSet.Skill1;
                break;
            case InputTypes.Skill2:
                currentCast = m_skillSet.Skill2;
                break;
            case InputTypes.Skill3:
                currentCast = m_skillSet.Skill3;
                break;
        }
        // pDamage is widened to float; the handle carries the input type used for collision
        // layers.
        return currentCast.TryBeginCast(pEntity, new InputHandle(pType), pDamage);
    }
}
