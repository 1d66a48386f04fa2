using UnityEngine;

/// <summary>
/// 리소스 로더 인터페이스
/// </summary>
public interface IResourceLoader
{
	/// <summary>
	/// 아이콘 로드
	/// </summary>
	Sprite LoadIcon(string pIconName);

	/// <summary>
	/// 스킬 아이콘 로드
	/// </summary>
	Sprite LoadSkillIcon(string pSkillName);
}
