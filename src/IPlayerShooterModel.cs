/*
 * Contract for player shooting. Each call takes the shooting MonoBehaviour and a stat provider.
 * Firing is split into begin, a per-frame update that returns a bool, and end, with a general
 * Update, reload and weapon changes alongside, and reload and shooter state emitted.
 */
using UnityEngine;

public interface IPlayerShooterModel
{
    IEmittable<ReloadState> ReloadStateEmitter { get; }
    IEmittable<ShooterState> ShooterStateEmitter { get; }

    void Init(MonoBehaviour pShooter, IPlayerStatProvider pProvider);
    void SetCurrentWeapon(WeaponData pData, IPlayerStatProvider pProvider);
    void BeginShoot(MonoBehaviour pShooter, IPlayerStatProvider pProvider);
    void Update(MonoBehaviour pShooter, IPlayerStatProvider pProvider);
    bool UpdateShoot(MonoBehaviour pShooter, IPlayerStatProvider pProvider);
    void EndShoot(MonoBehaviour pShooter, IPlayerStatProvider pProvider);
    void Reload(MonoBehaviour pShooter, IPlayerStatProvider pProvider);
}
