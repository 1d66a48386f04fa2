/// <summary>
/// 입력 타입
/// CollideLayer 문제로 인해서 입력과 스킬이 포함 구조를 가지게 변경됨
/// 이 과정에서 스킬만 바쁘게 입력을 안해도 되었던 문제도 해결
/// 스킬 발동이 입력 핸들의 생성자로 암시적인 게 되고
/// collide layer가 따로 떨어지게 된다.
/// </summary>
public enum InputTypes
{
    MoveLeft,
    MoveRight,
    Jump,
    Float,

    /// <summary>
    /// Values from here on map to skill slots in SkillSystem.TryBeginCast.
    /// </summary>
    BasicAttack,
    Skill1,
    Skill2,
    Skill3,
}
