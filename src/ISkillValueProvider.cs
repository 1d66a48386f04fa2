using UnityEngine;

public interface ISkillValueProvider
{
    //scaling성장에서 가장 중요한 함수이다.
    //내부의 성장공식은 이곳에 존재하며, 스킬 객체들에게 노출되지 않는다.
    float GetValue(string pKey);
    /// <summary>
    /// Mode string is forwarded from the level controller.
    /// </summary>
    string GetMode();
}
