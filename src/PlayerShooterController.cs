/*
 * Defines value snapshots for reload, weapon and ammo state, plus a component that forwards
 * shooting input to a swappable IPlayerShooterModel. The controller adds the current weapon's stat
 * decorators to PlayerStat and passes that stat to the model on every call. It relays the model's
 * emitters through two repeaters, so outside listeners subscribe to objects that stay the same
 * when the model is replaced. BindStat must run before BindModel or SetWeapon, because both use
 * m_stat.
 */
using Photon.Pun;
using System;
using UnityEngine;

public struct ReloadState
{
    public float LeftReloadTime { get; }

    public float MaxReloadTime { get; }

    public bool IsReloading { get; }

    public ReloadState(float leftReloadTime, float maxReloadTime, bool pIsReloading)
    {
        LeftReloadTime = leftReloadTime;
        MaxReloadTime = maxReloadTime;
        IsReloading = pIsReloading;
    }
}

/// <summary>
/// ID -1 with an empty name is the placeholder shown before a weapon is set.
/// </summary>
public struct WeaponData
{
    public string Name { get; }
    public int ID { get; }

    public WeaponData(string pName, int pID)
    {
        Name = pName;
        ID = pID;
    }
}

public struct ShooterState
{
    public WeaponData Data { get; }

    public int LeftBullet { get; }

    public int MaxBullets { get; }

    /// <summary>
    /// Set whenever the model reports that a reload is required.
    /// </summary>
    public bool NeedReload { get; }

    public ShooterState(WeaponData pData, int pLeftBullet, int pMaxBullets, bool pNeedReload)
    {
        Data = pData;
        LeftBullet = pLeftBullet;
        MaxBullets = pMaxBullets;
        NeedReload = pNeedReload;
    }
}

public class PlayerShooterController : MonoBehaviour
{
    private PhotonView m_view;

    private WeaponModel m_weapon;

    private PlayerStat m_stat;

    private PlayerMonsterAggroTaker m_monsterAggroTaker;

    /// <summary>
    /// Controller-side trigger flag. It makes BeginShoot and EndShoot reach the model only once per
    /// press and gates UpdateShoot.
    /// </summary>
    private bool m_isShooting;

    private IPlayerShooterModel m_model;

    private MessageRepeater<ShooterState> m_shooterStateRepeater;

    private MessageRepeater<ReloadState> m_reloadStateRepeater;

    private IDisposable m_reloadStateSubscription;

    private IDisposable m_shooterStateSubscription;

    public IEmittable<ShooterState> ShooterStateEmitter => m_shooterStateRepeater;

    public IEmittable<ReloadState> ReloadStateEmitter => m_reloadStateRepeater;

    /// <summary>
    /// Returns 0 when no weapon is set.
    /// </summary>
    public int Weapon
    {
        get
        {
            if (m_weapon == null)
                return 0;
            return m_weapon.ID;
        }
    }

    private void Awake()
    {
        m_view = GetComponent<PhotonView>();
        m_monsterAggroTaker = GetComponent<PlayerMonsterAggroTaker>();
        m_shooterStateRepeater = new MessageRepeater<ShooterState>(new ShooterState(new WeaponData("", -1), 0, 0, false));
        m_reloadStateRepeater = new MessageRepeater<ReloadState>(new ReloadState(0, 0, false));
    }

    public void BindStat(PlayerStat pStat)
    {
        m_stat = pStat;
    }

    public void BindModel(IPlayerShooterModel pModel)
    {
        // Dropping the old subscriptions stops a replaced model from feeding the repeaters.
        m_reloadStateSubscription?.Dispose();
        m_shooterStateSubscription?.Dispose();

        m_model = pModel;
        // Init refills the magazine. If a weapon is already set, SetCurrentWeapon then empties it
        // again, so a reload is needed.
        m_model?.Init(this, m_stat);

        if(m_weapon != null)
        {
            m_model?.SetCurrentWeapon(new WeaponData(m_weapon.Name, m_weapon.ID), m_stat);
        }

        // With a null model, both subscriptions become null and the repeaters keep their last
        // values.
        m_reloadStateSubscription = pModel?.ReloadStateEmitter.Subscribe(m_reloadStateRepeater);
        m_shooterStateSubscription = pModel?.ShooterStateEmitter.Subscribe(m_shooterStateRepeater);
    }

    public void SetWeapon(WeaponModel pModel)
    {
        // The old weapon's decorators are removed first, so stats from two weapons never stack.
        if (m_weapon != null)
        {
            m_stat.RemoveStatModel(m_weapon);
        }

        m_weapon = pModel;

        if(m_model != null)
        {
            m_model.SetCurrentWeapon(new WeaponData(m_weapon.Name, m_weapon.ID), m_stat);
        }

        // Changing the weapon rebuilds the stat totals.
        m_stat.AddStatModel(m_weapon);
    }

    public void BeginShoot()
    {
        if (m_isShooting)
            return;

        m_isShooting = true;
        m_model.BeginShoot(this, m_stat);
    }

    private void Update()
    {
        // The model updates every frame, even when not shooting, so reload timers and the fire
        // interval keep running.
        m_model?.Update(this, m_stat);

         if (!m_isShooting)
            return;

        // Gunfire aggro is raised on every frame in which the model returns true.
        if (m_model.UpdateShoot(this, m_stat))
        {
            m_monsterAggroTaker.TakeAggroGun();
        }
    }

    public void EndShoot()
    {
        if (!m_isShooting)
            return;

        m_isShooting = false;
        m_model.EndShoot(this, m_stat);
    }

    public void Reload()
    {
        // Clears only the controller flag, so UpdateShoot is not called again until the next
        // BeginShoot.
        m_isShooting = false;
        m_model.Reload(this, m_stat);
    }
}
