using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The Korean notes read: bullets used per shot, burst interval, and fire interval.
/// </summary>
public enum PlayerStatType
{
	Speed,
	Health,
	Damage,
	CriticalOdd,
	CriticalDamage,
	FireNum,
	/// <summary>
	/// 1발 쏠때 필요한 탄수
	/// </summary>
	CostBulletCount,
	/// <summary>
	/// 연사 간격
	/// </summary>
	MultipleFireInterval,
	BulletAngle,
	BulletSpeed,
	/// <summary>
	/// 사격 간격
	/// </summary>
	FireSpeed,
	IsSingleLoader,
	Penetrate,
	MaxBullet,
	ReloadTime,
}
