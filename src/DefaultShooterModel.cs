/*
 * Implements a magazine-based shooting model that a controller drives every frame. Update counts
 * down an active reload, or else adds frame time to the time since the last shot. While the
 * trigger is held, UpdateShoot either reports an empty magazine or, once the fire interval has
 * passed, spends ammo and starts a coroutine that spawns the volley. Every number is read from the
 * stat provider passed into each call, and stats in milliseconds are divided by 1000. Ammo, weapon
 * and reload changes are published through two emitters, and sounds are chosen by the current
 * weapon's ID.
 */
using System.Collections;
using UnityEngine;

public class DefaultShooterModel : IPlayerShooterModel
{
    /// <summary>
    /// Seconds since the last shot. Init seeds it with one full fire interval, so the first shot
    /// goes off as soon as one frame's deltaTime pushes it strictly past the threshold.
    /// </summary>
    private float m_elapsed;
    /// <summary>
    /// Trigger flag. It is set by BeginShoot and cleared by EndShoot, by an empty magazine, and by
    /// single-loader volleys.
    /// </summary>
    private bool m_isShooting;

    /// <summary>
    /// Rounds left in the magazine. UpdateShoot treats any value of zero or less as empty.
    /// </summary>
    private int m_leftAmmo;

    private bool m_isReloading;

    /// <summary>
    /// Counted down by Update while reloading. m_maxReloadTime keeps the full length so listeners
    /// can show progress.
    /// </summary>
    private float m_leftReloadTime;

    private float m_maxReloadTime;

    /// <summary>
    /// Running counter that gives each spawned bullet its own ID. The same ID is handed to that
    /// bullet's DefaultShooterHit so the hit can kill the right bullet.
    /// </summary>
    private int m_bulletID;

    private Emitter<ShooterState> m_stateEmitter;

    private Emitter<ReloadState> m_reloadStateEmitter;

    public IEmittable<ReloadState> ReloadStateEmitter => m_reloadStateEmitter;

    public IEmittable<ShooterState> ShooterStateEmitter => m_stateEmitter;

    private WeaponData m_currentWeaponData;

    public DefaultShooterModel()
    {
        m_reloadStateEmitter = new Emitter<ReloadState>(new ReloadState(0, 0, false));
        // Weapon ID -1 with an empty name is the placeholder used before any weapon is set.
        m_stateEmitter = new Emitter<ShooterState>(new ShooterState(new WeaponData("", -1), 0, 0, false));
    }

    public void Init(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        // Starting at the full interval means no initial wait beyond one frame.
        m_elapsed = pProvider.GetValue(PlayerStatType.FireSpeed) / 1000.0f;

        m_leftAmmo = (int)pProvider.GetValue(PlayerStatType.MaxBullet);
        // Init fills the magazine to MaxBullet but still reports the placeholder weapon.
        m_stateEmitter.SetValue(new ShooterState(new WeaponData("", -1), m_leftAmmo, m_leftAmmo, false));
        m_reloadStateEmitter.SetValue(new ReloadState(0, 0, false));
    }

    public void SetCurrentWeapon(WeaponData pData, IPlayerStatProvider pProvider)
    {
        m_currentWeaponData = pData;

        // Switching weapons empties the magazine, so NeedReload is true (0 <= 0) and a reload is
        // required before firing.
        m_leftAmmo = 0;
        m_stateEmitter.SetValue(new ShooterState(m_currentWeaponData, m_leftAmmo, (int)pProvider.GetValue(PlayerStatType.MaxBullet), m_leftAmmo <= 0));
    }

    public void BeginShoot(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        m_isShooting = true;
    }

    public void Update(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        // While reloading, m_elapsed does not advance, so the fire timer is frozen until the
        // reload finishes.
        if (m_isReloading)
        {
            m_leftReloadTime -= Time.deltaTime;
            m_reloadStateEmitter.SetValue(new ReloadState(m_leftReloadTime, m_maxReloadTime, true));

            // Example: ReloadTime 1500 gives 1.5 s. Once the frames add up to 1.5 s, the flag
            // clears, the magazine refills to MaxBullet and both emitters report the finished
            // state.
            if (m_leftReloadTime <= 0)
            {
                m_isReloading = false;
                m_leftAmmo = (int)pProvider.GetValue(PlayerStatType.MaxBullet);
                m_reloadStateEmitter.SetValue(new ReloadState(m_leftReloadTime, m_maxReloadTime, false));
                m_stateEmitter.SetValue(new ShooterState(m_currentWeaponData, m_leftAmmo, (int)pProvider.GetValue(PlayerStatType.MaxBullet), false));
            }
            return;
        }
        else
        {
            m_elapsed += Time.deltaTime;
        }
    }

    public bool UpdateShoot(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        if (!m_isShooting)
            return false;

        // 재장전
        if (m_leftAmmo <= 0)
        {
            // An empty magazine plays the no-ammo sound once and releases the trigger, so holding
            // fire does not repeat the sound every frame.
            SoundSystem.NoAmmo.PlayGlobal(pShooter.transform.position);
            m_isShooting = false;
            m_stateEmitter.SetValue(new ShooterState(m_currentWeaponData, m_leftAmmo, (int)pProvider.GetValue(PlayerStatType.MaxBullet), true));
            return false;
        }

        // 발사
        if (m_elapsed > pProvider.GetValue(PlayerStatType.FireSpeed) / 1000.0f)
        {
            // Resetting to zero discards any overshoot past the interval, so the interval is
            // measured from this frame.
            m_elapsed = 0;

            // Example: MaxBullet 30 and CostBulletCount 1 leave 29. One cost is charged per
            // volley, not per bullet.
            m_leftAmmo -= (int)pProvider.GetValue(PlayerStatType.CostBulletCount);

            // 발사
            pShooter.StartCoroutine(FireRoutine(pShooter, pProvider));

            m_stateEmitter.SetValue(new ShooterState(m_currentWeaponData, m_leftAmmo, (int)pProvider.GetValue(PlayerStatType.MaxBullet), true));

            return true;
        }

        // Also returns true between shots while the trigger is held and ammo remains, so the
        // caller's aggro call runs on each of those frames.
        return true;
    }

    public void EndShoot(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        m_isShooting = false;
    }

    private IEnumerator FireRoutine(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        // Single-loader weapons release the trigger after each volley, so every press fires once.
        if (pProvider.GetValue(PlayerStatType.IsSingleLoader) == 1)
        {
            m_isShooting = false;
        }

        // The aim is taken once, at the start. Every bullet in the volley uses this direction even
        // though the bullets spawn over several frames.
        var mousePos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        var playerToMouse = (Vector3)(mousePos - (Vector2)pShooter.transform.position);

        // 움직일 각도 계산
        float startAngle = 0.0f;
        // Spread: bullet i is rotated by startAngle - angle * i, so the volley is symmetric around
        // the aim.
        float angle = pProvider.GetValue(PlayerStatType.BulletAngle);
        var fireNum = (int)pProvider.GetValue(PlayerStatType.FireNum);
        var halfNum = fireNum - 1;
        // Odd example: FireNum 3 and angle 10 give start 10, so the bullets go at 10, 0 and -10.
        // Even example: FireNum 4 gives 10/2 + (3-1)/2*10 = 15 with integer division, so the
        // bullets go at 15, 5, -5 and -15.
        if (fireNum % 2 == 0)
            startAngle = angle / 2 + (halfNum - 1) / 2 * angle;
        else
            startAngle = angle * (fireNum - 1) / 2;

        for (int i = 0, iCount = (int)pProvider.GetValue(PlayerStatType.FireNum); i < iCount; ++i)
        {
            // 총알 발사 사운드
            if(pProvider.GetValue(PlayerStatType.CostBulletCount) != 1.0f)
            {
                // When CostBulletCount is anything other than exactly 1, every bullet plays the
                // shot sound. Otherwise only the first bullet of the volley does.
                PlayShootSound(pShooter.transform.position);
            }
            else if(i == 0)
            {
                PlayShootSound(pShooter.transform.position);
            }
            

            var dir = playerToMouse;

            // With angle 0, every bullet flies straight along the aim direction.
            if (fireNum > 0 && angle != 0.0f)
            {
                // 목표 벡터가 일직선이 되기 위해 해야하는 각도
                var dirToForwardAngle = startAngle - angle * i;
                // Rotation is about the z axis, which turns the vector within the 2D plane.
                dir = Quaternion.AngleAxis(dirToForwardAngle, new Vector3(0.0f, 0.0f, 1.0f)) * playerToMouse;
            }

            // Normalizing makes BulletSpeed the actual speed, and the spawn point sits exactly one
            // unit from the shooter toward the target.
            dir.Normalize();

            // 총알 클래스 생성 및 등록
            var bulletID = m_bulletID++;
            var bullet = UnitySingletonHelper<BulletController>.GetOrFind().SpawnBullet(bulletID, pShooter.transform.position + dir, dir * pProvider.GetValue(PlayerStatType.BulletSpeed));

            // 데미지 계산
            var finalDamage = pProvider.GetValue(PlayerStatType.Damage);
            // Each bullet rolls its own critical hit. Example: CriticalOdd 0.25 crits about one in
            // four bullets, and Damage 10 with CriticalDamage 1.5 deals 15.
            if(Random.Range(0.0f, 1.0f) < pProvider.GetValue(PlayerStatType.CriticalOdd))
            {
                finalDamage *= pProvider.GetValue(PlayerStatType.CriticalDamage);
            }

            // 데미지 값 넣기
            bullet.SetDamage(finalDamage);
            // Each bullet gets its own hit strategy holding a separate penetrate count.
            var strategy = new DefaultShooterHit(bulletID, new DefaultShooterHit.Model((int)pProvider.GetValue(PlayerStatType.Penetrate)));
            bullet.SetStrategy(strategy);

            // Pause of MultipleFireInterval milliseconds between bullets. It also runs after the
            // last bullet.
            yield return new WaitForSeconds(pProvider.GetValue(PlayerStatType.MultipleFireInterval)/1000.0f);
        }
    }

    public void Reload(MonoBehaviour pShooter, IPlayerStatProvider pProvider)
    {
        // A reload request during a reload is ignored, so the timer does not restart.
        if (m_isReloading)
            return;

        PlayReloadSound(pShooter.transform.position);

        m_isReloading = true;
        // ReloadTime is in milliseconds. The left and max values start equal.
        m_leftReloadTime = pProvider.GetValue(PlayerStatType.ReloadTime) / 1000.0f;
        m_maxReloadTime = pProvider.GetValue(PlayerStatType.ReloadTime) / 1000.0f;
    }

    private void PlayShootSound(Vector3 pPos)
    {
        // Maps weapon IDs to shot sounds. Any ID not listed, including the placeholder -1, plays
        // nothing.
        switch(m_currentWeaponData.ID)
        {
            case 101: case 102:
                SoundSystem.Fire_SMG.PlayGlobal(pPos); break;
            case 201: case 202:
                SoundSystem.Fire_Rifle.PlayGlobal(pPos); break;
            case 301:
                SoundSystem.Fire_Sniper.PlayGlobal(pPos); break;
            case 401:
                SoundSystem.Fire_ShotgunA.PlayGlobal(pPos); break;
            case 402:
                SoundSystem.Fire_ShotgunB.PlayGlobal(pPos); break;
        }
    }

    private void PlayReloadSound(Vector3 pPos)
    {
        // Reload sounds use a different grouping: 101 has its own sound and 102 shares one with
        // 201 and 202.
        switch (m_currentWeaponData.ID)
        {
            case 101:
                SoundSystem.Reload_Pistol.PlayGlobal(pPos); break;
            case 102: case 201: case 202:
                SoundSystem.Reload_Rifle.PlayGlobal(pPos); break;
            case 301:
                SoundSystem.Reload_Sniper.PlayGlobal(pPos); break;
            case 401: case 402:
                SoundSystem.Reload_Shotgun.PlayGlobal(pPos); break;
        }
    }

    /// <summary>
    /// Decides a bullet's fate on collision. A wall kills it at once, an enemy uses up one
    /// penetration, and other tags are ignored. Once it has killed its bullet, the strategy
    /// disables itself, so later collisions in the same frame do nothing.
    /// </summary>
    public class DefaultShooterHit : IOnCollide
    {
        private int m_bulletID;
        private Model m_model;
        private bool m_isEnabled;

        public DefaultShooterHit(int pBulletID, Model pModel)
        {
            m_bulletID = pBulletID;
            m_model = pModel;
            m_isEnabled = true;
        }

        public void OnCollide(Collider2D other)
        {
            if (!m_isEnabled)
                return;

            if(other.CompareTag("Wall"))
            {
                UnitySingletonHelper<BulletController>.GetOrFind().KillBullet(m_bulletID);
                m_isEnabled = false;
                return;
            }
            else if(other.CompareTag("Enemy"))
            {
                // Example: Penetrate 2 survives the first enemy at 1 and dies on the second at 0.
                // A count of 0 or 1 dies on the first enemy.
                m_model.Penetrate -= 1;

                if (m_model.Penetrate <= 0)
                {
                    UnitySingletonHelper<BulletController>.GetOrFind().KillBullet(m_bulletID);
                    m_isEnabled = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Mutable struct held in a field, so the decrement above changes the strategy's own copy.
        /// </summary>
        public struct Model
        {
            public int Penetrate { get; set; }

            public Model(int pPenetrate)
            {
                Penetrate = pPenetrate;
            }
        }
    }
}
