/*
 * Tests single game components in an otherwise empty scene: entities, the state machine,
 * detection, projectiles, sprite animators, input locks, logging, the camera follower, some UI
 * presenters and the Photon connection. Each test builds its objects by hand, often inactive so
 * private fields can be set with Set before the components start. It then advances frames or
 * seconds with GameRun.Run and compares what the components show or log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EntityAndInputTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the scene is cleared before every test.
    /// </summary>
    public EntityAndInputTests() => Kit.CleanScene();

    /// <summary>
    /// Appends the state name and step to a log shared by the test's states, so the order of calls
    /// across states can be compared.
    /// </summary>
    record RecState(string Name, List<string> Log) : IState
    {
        public void Enter() => Log.Add(Name + ".Enter");
        public void Update() => Log.Add(Name + ".Update");
        public void Exit() => Log.Add(Name + ".Exit");
    }

    class TestProjectile : Projectile
    {
        public int Released;
        public override void Release() => Released++;
    }

    /// <summary>
    /// Implements both collide callbacks and tags each entry, any: for every collider and entity:
    /// for entities, so one list shows which callback saw what.
    /// </summary>
    class CollideLog : List<string>, IOnCollide, IOnEntityCollide
    {
        public void OnCollide(Collider2D other) => Add("any:" + other.name);
        public void OnCollide(Entity pEntity) => Add("entity:" + pEntity.name);
    }

    static Sprite Icon(string pName) => Resources.Load<Sprite>("Sprites/Icon/" + pName);

    /// <summary>
    /// Two clips at 10 frames per second: IDLE loops sprites 1 and 2, while HIT, with Loop left
    /// unset, holds sprites 3 and 4.
    /// </summary>
    static AniSet MakeSet()
    {
        var set = ScriptableObject.CreateInstance<AniSet>();
        set.Clips = new List<AniClip>
        {
            new AniClip { StateName = "IDLE", Sprites = new[] { Icon("1"), Icon("2") }, FramePerSecond = 10, Loop = true },
            new AniClip { StateName = "HIT", Sprites = new[] { Icon("3"), Icon("4") }, FramePerSecond = 10 },
        };
        return set;
    }

    static Entity MakeEntity(string pName, float pX)
    {
        var gameObject = new GameObject(pName);
        gameObject.transform.position = new Vector3(pX, 0, 0);
        gameObject.AddComponent<BoxCollider2D>();
        var entity = gameObject.AddComponent<Entity>().Init(100);
        return entity.SetHitStrategy(new Entity.BasicHit(entity));
    }

    [Fact]
    public void Entity_Init_BasicHitKillsAtZero()
    {
        var entity = new GameObject("e").AddComponent<Entity>();
        var seen = new List<(float, float)>();
        // The five entries are as follows. Subscribing before Init already gives (0, 0), and Init
        // gives (100, 100). The first 30 damage, taken with no hit strategy, leaves health at 100,
        // yet another (100, 100) is recorded. BasicHit then gives (70, 100) and (0, 100).
        entity.HealthEmitter.Subscribe(new Receiver<HealthStateData>(h => seen.Add((h.CurrentHealth, h.MaxHealth))));
        entity.Init(100);
        Assert.True(entity.IsAlive);
        entity.TakeDamage(30);
        Assert.Equal(100, entity.Health);

        entity.SetHitStrategy(new Entity.BasicHit(entity)).SetDeathStrategy(new Entity.BasicDeath(entity));
        entity.TakeDamage(30);
        entity.TakeDamage(70);
        Assert.False(entity.IsAlive);
        Assert.Equal(new[] { (0f, 0f), (100f, 100f), (100f, 100f), (70f, 100f), (0f, 100f) }, seen);
    }

    [Fact]
    public void StatefulEntity_Spawn_States_DeathState()
    {
        var log = new List<string>();
        StateMachine machine = null;
        var zombie = StatefulEntitySpawner.Spawn(new MonsterSpawnModel
        {
            prefabPath = "Zombie",
            position = new Vector3(2, 3, 0),
            health = 50,
            initState = States.IDLE,
            machineCtor = e => machine = new StateMachine().AddState(States.IDLE, new RecState("idle", log)).AddState(States.DEATH, new RecState("death", log)),
        });
        Assert.Equal(new Vector3(2, 3, 0), zombie.transform.position);
        Assert.Equal((50f, 50f, true), (zombie.Entity.Health, zombie.Entity.MaxHealth, zombie.Entity.IsAlive));
        GameRun.Run("frame 2");
        Assert.Equal(new[] { "idle.Enter", "idle.Update", "idle.Update" }, log);

        // After lethal damage, one frame adds IDLE's Exit, DEATH's Enter and one DEATH Update.
        // Asking for the unregistered CHASE logs an error that lists the numbers of the two
        // registered states.
        zombie.Entity.TakeDamage(50);
        Assert.False(zombie.Entity.IsAlive);
        GameRun.Run("frame");
        Assert.Equal(new[] { "idle.Exit", "death.Enter", "death.Update" }, log.Skip(3));
        Assert.Contains("[error] 1 is not found, existing : 3, 0", GameRun.Capture(() => machine.ChangeState(States.CHASE)));
    }

    [Fact]
    public void RectangleDetector_FindsOther_SkipsSelf()
    {
        var enemy = LayerMask.NameToLayer("Enemy");
        // The detector sits on the Enemy layer itself, so the first empty result shows that it
        // skips its own collider.
        var self = Kit.Inactive("detector");
        self.layer = enemy;
        self.AddComponent<BoxCollider2D>();
        var detector = self.AddComponent<RectangleDetector>().Set("m_layerMask", (LayerMask)LayerMask.GetMask("Enemy"));
        self.SetActive(true);
        detector.BindModel(new Vector2(1, 0), new Vector2(3, 2));
        Assert.Null(detector.TryDetect());

        // A Wall-layer collider at (2, 0) falls outside the mask and is ignored, while an Enemy
        // object at the same point is found; from (-3, 0) it is out of reach.
        new GameObject("wall") { layer = LayerMask.NameToLayer("Wall") }.AddComponent<BoxCollider2D>().transform.position = new Vector3(2, 0, 0);
        Assert.Null(detector.TryDetect());
        var target = new GameObject("target") { layer = enemy };
        target.AddComponent<BoxCollider2D>().transform.position = new Vector3(2, 0, 0);
        Assert.Same(target, detector.TryDetect());
        self.transform.position = new Vector3(-3, 0, 0);
        Assert.Null(detector.TryDetect());
    }

    [Fact]
    public void Projectile_Hit_Exclude_Strategies_LifeTime()
    {
        var caster = MakeEntity("caster", 0);
        var target = MakeEntity("target", 0.75f);
        // The caster at x 0, the target at x 0.75 and the wall at (0.25, 0.5) are placed so the
        // trigger bullet at (0.25, 0) touches all three in its first frame.
        new GameObject("wall").AddComponent<BoxCollider2D>().transform.position = new Vector3(0.25f, 0.5f, 0);
        var shot = new GameObject("bullet");
        var rigidbody = shot.AddComponent<Rigidbody2D>();
        shot.transform.position = new Vector3(0.25f, 0, 0);
        rigidbody.gravityScale = 0;
        shot.AddComponent<CircleCollider2D>().isTrigger = true;
        var bullet = shot.AddComponent<TestProjectile>();
        var log = new CollideLog();
        bullet.SetStrategy((IOnCollide)log);
        bullet.SetStrategy((IOnEntityCollide)log);
        bullet.SetDamage(15);
        bullet.SetLifeTime(0.1f);
        // The velocity (0, 0.5) is (0, 2) scaled to unit length, then multiplied by 0.5.
        bullet.Bind(new Vector2(0, 2), 0.5f, caster);
        Assert.Equal(new Vector2(0, 0.5f), rigidbody.velocity);

        GameRun.Run("frame");
        // Sorting removes the dependence on contact order. Only the target gets the entity
        // callback, so the caster is excluded and only the target loses 15 health, from 100 to 85.
        Assert.Equal(new[] { "any:caster", "any:target", "any:wall", "entity:target" }, log.OrderBy(s => s));
        Assert.Equal((100f, 85f), (caster.Health, target.Health));
        // With a 0.1 second lifetime, Release has not run after four frames but has run once after
        // fourteen.
        GameRun.Run("frame 3");
        Assert.Equal(0, bullet.Released);
        GameRun.Run("frame 10");
        Assert.Equal(1, bullet.Released);
    }

    [Fact]
    public void AniPlayer_Change_Lock_PlayOnce_Heading()
    {
        var renderer = new GameObject("hero").AddComponent<SpriteRenderer>();
        var ani = renderer.gameObject.AddComponent<AniPlayer>();
        ani.SetAni(MakeSet());
        // At 10 frames per second, seven frames move IDLE on one sprite, and seven more wrap it
        // back to sprite 1 because IDLE loops.
        string Shown() => renderer.sprite.name;

        ani.ChangeState("IDLE");
        Assert.Equal("1", Shown());
        GameRun.Run("frame 7");
        Assert.Equal("2", Shown());
        GameRun.Run("frame 7");
        Assert.Equal("1", Shown());

        // A locked HIT ignores ChangeState. After unlocking, PlayOnceLocked HIT still blocks
        // ChangeState until the clip has finished on its last sprite, 4, and only then is IDLE
        // accepted.
        ani.LockState("HIT");
        ani.ChangeState("IDLE");
        Assert.Equal("3", Shown());
        ani.UnlockState();
        ani.ChangeState("IDLE");
        ani.PlayOnceLocked("HIT");
        GameRun.Run("frame 7");
        ani.ChangeState("IDLE");
        Assert.Equal("4", Shown());
        GameRun.Run("frame 7");
        Assert.Equal("4", Shown());
        ani.ChangeState("IDLE");
        Assert.Equal("1", Shown());
        Assert.Contains("[error] ANIMATOR :: hero animator does not have JUMP state", GameRun.Capture(() => ani.ChangeState("JUMP")));

        ani.SetHeading(EntityHeading.Left);
        Assert.False(renderer.flipX);
        ani.SetHeading(EntityHeading.Right);
        Assert.True(renderer.flipX);
    }

    [Fact]
    public void UIAniPlayer_Start_PlayOnce_ForceLoop()
    {
        var icon = Kit.Inactive("icon");
        var image = icon.AddComponent<Image>();
        var ani = icon.AddComponent<UIAniPlayer>().Set("m_aniset", MakeSet()).Set("m_state", "HIT");
        icon.SetActive(true);
        Assert.Equal("3", image.sprite.name);

        // PlayOnceLocked HIT plays despite the IDLE lock and blocks ChangeState while its two
        // sprites run; after 14 frames, IDLE's sprite 1 shows.
        ani.LockState("IDLE");
        ani.PlayOnceLocked("HIT");
        GameRun.Run("frame 7");
        ani.ChangeState("IDLE");
        Assert.Equal("4", image.sprite.name);
        GameRun.Run("frame 7");
        ani.ChangeState("IDLE");
        Assert.Equal("1", image.sprite.name);

        // m_forceLoop makes the non-looping HIT wrap, so 14 frames later it is back on sprite 3.
        ani.Set("m_forceLoop", true).ChangeState("HIT");
        GameRun.Run("frame 14");
        Assert.Equal("3", image.sprite.name);

        // A new set at run time, while HIT shows its second frame, plays HIT from the new set.
        var other = ScriptableObject.CreateInstance<AniSet>();
        other.Clips = new List<AniClip> { new AniClip { StateName = "HIT", Sprites = new[] { Icon("5") }, FramePerSecond = 10, Loop = true } };
        GameRun.Run("frame 7");
        // The new HIT has one sprite while the old clip stands on its second, so the swap must
        // neither throw nor keep the old frame.
        ani.SetAni(other);
        ani.ChangeState("HIT");
        Assert.DoesNotContain("[exception]", GameRun.Run("frame 14"));
        Assert.Equal("5", image.sprite.name);
    }

    [Fact]
    public void KeyAnimation_CyclesSprites()
    {
        var image = new GameObject("key").AddComponent<Image>();
        // Three sprites at m_speed 4: every 17 frames the shown sprite moves on one, wrapping from
        // 3 back to 1.
        image.gameObject.AddComponent<KeyAnimation>().Set("m_sprites", new[] { Icon("1"), Icon("2"), Icon("3") }).Set("m_speed", 4f);
        var shown = new List<string>();
        for (var i = 0; i < 4; i++)
        {
            GameRun.Run("frame 17");
            shown.Add(image.sprite.name);
        }
        Assert.Equal(new[] { "2", "3", "1", "2" }, shown);
    }

    [Fact]
    public void GameInput_Keys_Locks_Forced_Unbound()
    {
        // The logger is initialised with its output captured and then registered through
        // Kit.UseServices, so GameInput's log lines reach the captured text.
        var logger = new GameLogger(true, false);
        GameRun.Capture(logger.Init);
        Kit.UseServices(logger);
        Assert.Contains("[System] : Game Input Init\n", GameRun.Capture(GameInput.Init));
        GameRun.Run("hold Space", "frame");
        Assert.True(GameInput.GetKeyDown(InputTypes.Jump) && GameInput.GetKey(InputTypes.Jump));
        GameRun.Run("release Space", "frame");
        Assert.True(GameInput.GetKeyUp(InputTypes.Jump) && !GameInput.GetKey(InputTypes.Jump));

        // first is locked twice and unlocked once while second stays locked, so E (Skill2) reads
        // neither held nor pressed. Only GetKeyDownForced passes the lock, and unlocking second
        // lets both reads through in the same frame.
        InputLock first = new(), second = new();
        GameInput.Lock(first);
        GameInput.Lock(second);
        GameInput.Lock(first);
        GameInput.Unlock(first);
        GameRun.Run("hold E", "frame");
        Assert.False(GameInput.GetKey(InputTypes.Skill2) || GameInput.GetKeyDown(InputTypes.Skill2));
        Assert.True(GameInput.GetKeyDownForced(InputTypes.Skill2));
        GameInput.Unlock(second);
        Assert.True(GameInput.GetKey(InputTypes.Skill2) && GameInput.GetKeyDown(InputTypes.Skill2));

        // An unknown key number logs an error and reads false, and Init clears a lock that is
        // still active.
        Assert.Contains("[Error] : GAMEINPUT :: 99 is not found\n", GameRun.Capture(() => Assert.False(GameInput.GetKey((InputTypes)99))));
        GameInput.Lock(first);
        GameRun.Capture(GameInput.Init);
        Assert.False(GameInput.IsLocked);
        GameRun.Run("release E", "frame");
    }

    [Fact]
    public void GameLogger_FileAndDebugErrors()
    {
        // Deleting the file first means only this run's lines can satisfy the checks; File.Delete
        // does not throw when the file is absent.
        var file = Path.Combine(Application.persistentDataPath, "GameLog.txt");
        File.Delete(file);
        var logger = new GameLogger(false, true);
        // A line logged before Init is not written, while Init's own lines and Debug.LogError,
        // routed as an [Error] line, are.
        GameRun.Capture(() =>
        {
            logger.Game("before init");
            logger.Init();
            logger.Game("shot fired");
            Debug.LogError("boom");
        });
        var lines = File.ReadAllLines(file);
        foreach (var end in new[] { "[System] : Logger Initiated.", "[System] : 1920 x 1080", "[Game] : shot fired", "[Error] : boom" })
            Assert.Contains(lines, l => l.EndsWith(end));
        Assert.DoesNotContain(lines, l => l.Contains("before init"));
    }

    [Fact]
    public void MockGameCamera_Follows_Zooms()
    {
        var camera = new GameObject("camera").AddComponent<Camera>();
        var follow = camera.gameObject.AddComponent<MockGameCamera>();
        var target = new GameObject("target").transform;
        target.position = new Vector3(3, 4, 5);
        // After one frame the camera sits at (3 + 1, 4 - 1), with z fixed at -10 rather than the
        // target's 5.
        follow.SetFollow(target);
        follow.SetFollowOffset(new Vector2(1, -1));
        Assert.Equal(Vector3.zero, follow.transform.position);
        GameRun.Run("frame");
        Assert.Equal(new Vector3(4, 3, -10), follow.transform.position);
        follow.SetZoom(7);
        Assert.Equal(7, camera.orthographicSize);
    }

    [Fact]
    public void DeathScreen_CountsUpModelValues_ContinueHides()
    {
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/LocalSoundManager"));
        var root = Kit.Inactive("Death");
        var group = root.AddComponent<CanvasGroup>();
        group.alpha = 0;
        T Child<T>(string pName) where T : Component
        {
            var child = new GameObject(pName);
            child.transform.SetParent(root.transform);
            return child.AddComponent<T>();
        }
        var texts = new[] { "Days", "Income", "Outcome", "Money" }.Select(Child<Text>).ToArray();
        var presenter = root.AddComponent<DeathPresenter>();
        // The model supplies 5, 1234, 567 and 667; after 1.5 seconds these read 005 and nine-digit
        // zero-padded numbers, while money starts as ten zeros.
        root.AddComponent<DeathTestModel>().Set("m_days", 5).Set("m_incomes", 1234).Set("m_outcomes", 567).Set("m_money", 667);
        root.AddComponent<DeathView>().Set("m_daysText", texts[0]).Set("m_incomeText", texts[1]).Set("m_outcomeText", texts[2]).Set("m_moneyText", texts[3])
            .Set("m_continueButton", Child<Button>("Continue")).Set("m_exitButton", Child<Button>("Exit"));
        root.SetActive(true);

        Assert.Contains("[audio] Player_Dead", GameRun.Capture(presenter.Show));
        Assert.Equal("0000000000", texts[3].text);
        Assert.Equal(1, group.alpha);
        GameRun.Run("wait 1.5");
        Assert.Equal(new[] { "005", "000001234", "000000567", "000000667" }, texts.Select(t => t.text));
        Assert.Contains("[log] Continue", GameRun.Run("click Continue"));
        Assert.Equal(0, group.alpha);
    }

    [Fact]
    public void TestUI_ConnectsToPhoton()
    {
        PhotonNetwork.Disconnect();
        new GameObject("TestUI").AddComponent<TestUI>();
        Assert.False(PhotonNetwork.IsConnected);
        GameRun.Run("frame 2");
        Assert.True(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void DemoHealthIndicator_ShowsParentHealth()
    {
        var entity = MakeEntity("zombie", 0);
        var bar = Kit.Inactive("bar");
        bar.transform.SetParent(entity.transform);
        // The indicator shows the parent entity's health as current / max and follows 30 damage
        // down to 70.
        bar.AddComponent<DemoHealthIndicator>().Set("m_text", bar.AddComponent<Text>());
        bar.SetActive(true);
        Assert.Equal("100 / 100", bar.GetComponent<Text>().text);
        entity.TakeDamage(30);
        Assert.Equal("70 / 100", bar.GetComponent<Text>().text);
    }

    [Fact]
    public void TextLoadSetter_SetsTableText()
    {
        // The lookup needs the tabled loader registered as IGameTextLoader and the KR locale set
        // before the label activates and resolves id 3107.
        Kit.UseServices(new GameLogger(false, false), c => c.AssignSingleton<IGameTextLoader, TabledGameTextLoader>());
        GameTextLoader.SetLocale("KR");
        var label = Kit.Inactive("label");
        label.AddComponent<TextLoadSetter>().Set("m_textId", 3107);
        label.AddComponent<Text>();
        label.SetActive(true);
        Assert.Equal("게이트가 닫혀 있습니다.\n낮 시간에만 이동할 수 있습니다.", label.GetComponent<Text>().text);
    }

    [Fact]
    public void SoundButton_PlaysOnClick()
    {
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/LocalSoundManager"));
        var button = new GameObject("FireButton");
        button.AddComponent<Button>();
        button.AddComponent<SoundButton>().Set("m_soundName", "Fire_SMG");
        Assert.Contains("[audio] Fire_SMG", GameRun.Run("click FireButton"));
    }

    [Fact]
    public void PlayerGunFlip_FlipsBetween90And270()
    {
        var renderer = new GameObject("gun").AddComponent<SpriteRenderer>();
        var pivot = new GameObject("pivot").AddComponent<PlayerGunFlip>().Set("m_targetRenderer", renderer).transform;
        // Angles of 100 and 260 flip the gun sprite on Y, while 45 and 300 leave it unflipped;
        // exactly 90 and 270 are not checked.
        foreach (var (angle, flipped) in new[] { (45f, false), (100f, true), (260f, true), (300f, false) })
        {
            pivot.localEulerAngles = new Vector3(0, 0, angle);
            GameRun.Run("frame");
            Assert.Equal(flipped, renderer.flipY);
        }
    }
}
