using UnityEngine;

// Skill은 이제 key로 파라미터를 가져와서 쓰는데
// skillsetid로 skillset 가져오고 skillid로 개별 스킬을 참조하게 됨
// 이 과정에서 데이터 json에서 key의 정의를 SO를 통해서 에디터에서 안전하게 가져옴

//의존성 방향 변경 의도로 만든 인터페이스
public interface ISkillLogic
{
    /// <summary>
    /// Cast flow: TryBeginCast checks and starts; ForceCast runs with an already built model.
    /// </summary>
    bool IsCastable();
    //책임 사선 명확화 및 ILayer 추상화 목적
    //직접 파라미터화해서 던져주도록 ForceCast를 분리
    void ForceCast(SkillCastModel pModel);
    bool TryBeginCast(SkillCastModel pCastModel);

    # region Cooldown API
    /// <summary>
    /// Lets outside effects reset or extend the remaining cooldown.
    /// </summary>
    void SetLeftCooldown(float pCooldown);
    float GetLeftCooldown();
    float GetMaxCooldown();
    #endregion
    /// <summary>
    /// Called once per frame by SkillSystem before cooldown values are read.
    /// </summary>
    void Tick();
}
