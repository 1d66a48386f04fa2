/*
 * Unit tests for the shared Unity helpers: chained coroutines, the singleton variants, prefab
 * handles and instantiators, sprite and tile loading, text rules, UI show/hide extensions,
 * transform search and rotation, the tokenized rigidbody, ground checks, auto-destroy and
 * pointer-over-UI. Time and frames move only through GameRun.Run commands ("wait", "frame",
 * "mouse"), so delayed actions and Unity's deferred Destroy are only seen after one of those. The
 * Set calls assign serialized fields by name. Most of them run on objects from Kit.Inactive, so
 * the values are in place before activation runs Awake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class UnityHelperTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for every test, so each test begins from a cleaned
    /// scene.
    /// </summary>
    public UnityHelperTests() => Kit.CleanScene();

    /// <summary>
    /// Solo's GetInstance makes its own object when none exists. SceneOnly's GetInstance only finds
    /// an object already in the scene. Helped is a plain behaviour for UnitySingletonHelper.
    /// </summary>
    class Solo : Singleton<Solo> { }
    class SceneOnly : SingletonBehaviour<SceneOnly> { }
    class Helped : MonoBehaviour { }

    /// <summary>
    /// Records each call's arguments as one tuple and returns a new empty object. This lets a test
    /// see exactly what PrefabHandle passed without building the prefab.
    /// </summary>
    class RecordingInstantiator : List<(GameObject, Vector3, Transform)>, IInstantiator
    {
        public GameObject Instantiate(GameObject pPrefab, Vector3 pPosition, Transform pParent)
        {
            Add((pPrefab, pPosition, pParent));
            return new GameObject("made");
        }
    }

    /// <summary>
    /// The logo is 256 by 64 pixels, as the sprite rect check below shows. The tile arithmetic in
    /// the sprite test relies on that size.
    /// </summary>
    static string LogoFile => Path.Combine(AppContext.BaseDirectory, "Resources", "Sprites", "UI", "Logo.png");

    [Fact]
    public void Coroutines_StepsInOrder_NotEarly()
    {
        var log = new List<string>();
        CoroutineBuilder.Delay(() => log.Add("delay"), 0.5f);
        // The first step runs at once on Run, before any time passes; the rest wait on their
        // delays.
        CoroutineBuilder.New().Add(() => log.Add("a")).AddDelay(0.5f).Add(() => log.Add("b")).AddDelay(0.5f).Add(() => log.Add("c")).Run();
        Assert.Equal(new[] { "a" }, log);
        GameRun.Run("wait 0.4");
        Assert.Equal(new[] { "a" }, log);
        GameRun.Run("wait 0.2");
        // The standalone Delay and step b both fall due at 0.5 s. The Delay was started first and
        // logs first.
        Assert.Equal(new[] { "a", "delay", "b" }, log);
        GameRun.Run("wait 0.4");
        // The total elapsed time is now 1.0 s, exactly the sum of both delays, yet c has not run.
        // It appears once 1.1 s has passed.
        Assert.Equal(3, log.Count);
        GameRun.Run("wait 0.1");
        Assert.Equal(new[] { "a", "delay", "b", "c" }, log);
    }

    [Fact]
    public void Singleton_OneKeptInstance_NewAfterDestroy()
    {
        var first = Solo.GetInstance();
        // The first GetInstance creates a carrier object named after the type with a "(Singleton)"
        // suffix.
        Assert.Equal("Solo(Singleton)", first.name);
        new GameObject("copy").AddComponent<Solo>();
        // A second Solo component added by hand does not replace the kept instance.
        Assert.Same(first, Solo.GetInstance());
        Kit.CleanScene();
        // The kept instance outlives CleanScene. Unity's overloaded != treats destroyed objects as
        // null, so this comparison is used instead of Assert.NotNull.
        Assert.True(first != null);
        Object.Destroy(first.gameObject);
        GameRun.Run("frame");
        var second = Solo.GetInstance();
        Assert.True(second != null);
        // Once the old instance is really destroyed after the frame, GetInstance builds a new one.
        Assert.NotSame(first, second);
    }

    [Fact]
    public void SceneSingletons_FindSceneObject_AgainAfterDestroy()
    {
        // With no SceneOnly present, GetInstance logs a "not found" line and returns null.
        Assert.Contains("[log] SceneOnly not found", GameRun.Capture(() => Assert.Null(SceneOnly.GetInstance())));
        var placed = new GameObject("placed").AddComponent<SceneOnly>();
        Assert.Same(placed, SceneOnly.GetInstance());
        Object.Destroy(placed.gameObject);
        var replacement = new GameObject("replacement").AddComponent<SceneOnly>();
        GameRun.Run("frame");
        // Destroy only takes effect at the frame, and the replacement exists by then. After the
        // frame, the lookup finds the replacement instead of holding the dead reference.
        Assert.Same(replacement, SceneOnly.GetInstance());

        // GetOrFind only searches and gives null when nothing is there. Get creates an instance
        // when it finds none.
        Assert.Null(UnitySingletonHelper<Helped>.GetOrFind());
        var made = UnitySingletonHelper<Helped>.Get();
        Assert.Same(made, UnitySingletonHelper<Helped>.GetOrFind());
        Object.Destroy(made.gameObject);
        var found = new GameObject("found").AddComponent<Helped>();
        GameRun.Run("frame");
        // After the made instance is gone, Get returns the scene's existing Helped rather than
        // creating another.
        Assert.Same(found, UnitySingletonHelper<Helped>.Get());
    }

    [Fact]
    public void PrefabHandle_GlobalOrGivenInstantiator()
    {
        // Registers DefaultInstantiator as the IInstantiator singleton. PrefabHandle instances
        // built without an instantiator use it.
        Kit.UseServices(new GameLogger(false, false), c => c.AssignSingleton<IInstantiator, DefaultInstantiator>());
        var handle = new PrefabHandle("Prefabs/Sound");
        var source = handle.Instantiate<AudioSource>(new Vector3(1, 2, 0));
        Assert.Equal("Sound(Clone)", source.name);
        Assert.Equal(new Vector3(1, 2, 0), source.transform.position);
        var parent = new GameObject("parent").transform;
        Assert.Same(parent, handle.Instantiate(parent).transform.parent);
        // A missing path fails in the constructor, not at Instantiate, and the message names the
        // path.
        Assert.Equal("Prefab load from path [Prefabs/Nope] is null", Assert.Throws<NullReferenceException>(() => new PrefabHandle("Prefabs/Nope")).Message);
        // A handle made without a path gets its prefab from the serialized m_prefab field.
        var serialized = new PrefabHandle().Set("m_prefab", Resources.Load<GameObject>("Prefabs/Sound"));
        Assert.Equal("Sound(Clone)", serialized.Instantiate().name);

        var recorder = new RecordingInstantiator();
        new PrefabHandle("Prefabs/Sound", recorder).Instantiate(parent);
        // The parent-only overload passes Vector3.zero as the position along with the loaded
        // prefab asset.
        Assert.Equal((Resources.Load<GameObject>("Prefabs/Sound"), Vector3.zero, parent), recorder.Single());
        // A given instantiator does not skip the null check on load.
        Assert.Throws<NullReferenceException>(() => new PrefabHandle("Prefabs/Nope", recorder));
    }

    [Fact]
    public void PrefabUtility_Warns_DefaultInstantiatorParent()
    {
        GameObject missing = null;
        // Unlike PrefabHandle, PrefabUtility logs a warning and returns null for a missing prefab
        // instead of throwing.
        Assert.Contains("[warning] prefab from [Prefabs/Nope] is null", GameRun.Capture(() => missing = PrefabUtility.Instantiate("Prefabs/Nope")));
        Assert.Null(missing);
        Assert.NotNull(PrefabUtility.Instantiate<AudioSource>("Prefabs/Sound"));

        var prefab = Resources.Load<GameObject>("Prefabs/Sound");
        var parent = new GameObject("parent").transform;
        parent.position = new Vector3(5, 5, 0);
        var instantiator = new DefaultInstantiator();
        var child = instantiator.Instantiate(prefab, new Vector3(1, 2, 0), parent);
        Assert.Same(parent, child.transform.parent);
        // With a parent given, the requested (1,2,0) is ignored and the child sits at the parent's
        // (5,5,0).
        Assert.Equal(new Vector3(5, 5, 0), child.transform.position);
        var free = instantiator.Instantiate(prefab, new Vector3(1, 2, 0), null);
        // Without a parent, the requested position is applied.
        Assert.Equal(new Vector3(1, 2, 0), free.transform.position);
    }

    [Fact]
    public void SpriteLoader_SpriteAndRowMajorTiles()
    {
        var sprite = SpriteLoader.LoadSprite(LogoFile, 64);
        // At 64 pixels per unit, the 256 by 64 image gives world bounds of 4 by 1.
        Assert.Equal(new Rect(0, 0, 256, 64), sprite.rect);
        Assert.Equal(new Vector3(4, 1, 0), sprite.bounds.size);
        Assert.Equal(FilterMode.Point, sprite.texture.filterMode);
        // A missing file returns null rather than throwing.
        Assert.Null(SpriteLoader.LoadSprite(LogoFile + ".missing"));

        var tiles = SpriteLoader.LoadTiles(LogoFile, 64, 32, 100, 10, 4);
        // Ten tiles are asked for, but the image only holds 4 columns by 2 rows of 64 by 32 tiles,
        // so 8 come back.
        Assert.Equal(8, tiles.Count);
        // Tiles run left to right from the top row down. Tile i has x = (i % 4) * 64 and y = 32 -
        // (i / 4) * 32, so tile 0 is at (0,32) and tile 5 is at (64,0).
        Assert.Equal(new Rect(0, 32, 64, 32), tiles[0].sprite.rect);
        Assert.Equal(new Rect(192, 32, 64, 32), tiles[3].sprite.rect);
        Assert.Equal(new Rect(64, 0, 64, 32), tiles[5].sprite.rect);

        var fromResources = SpriteLoader.LoadTilesFromResources("Sprites/UI/Logo", 64, 32, 100, 8, 4);
        Assert.Equal(tiles.Select(t => t.sprite.rect), fromResources.Select(t => t.sprite.rect));
        // A missing resource path returns null.
        Assert.Null(SpriteLoader.LoadTilesFromResources("Sprites/UI/Nope", 64, 32, 100, 8, 4));
    }

    [Fact]
    public void TextEX_AppliesShippedRules()
    {
        var text = new GameObject("label").AddComponent<TextEX>();
        var label = text.GetComponent<Text>();
        label.fontStyle = FontStyle.Italic;
        var rules = TextEX.Rules;
        var font = new Font();
        // The Title size rule sets size 32. The Warning theme sets red and Bold, replacing the
        // Italic set above. The font rule sets only the font.
        text.ApplyRule(rules.SizeRules.Single(r => r.Name == "Title"));
        text.ApplyRule(rules.ThemeRules.Single(r => r.Name == "Warning"));
        text.ApplyRule(new TextFontRule { Name = "Pixel", Font = font });
        Assert.Equal((32, new Color(1, 0, 0, 1), FontStyle.Bold, font), (label.fontSize, label.color, label.fontStyle, label.font));

        text.ApplyRule(rules.ThemeRules.Single(r => r.Name == "DefaultTheme"));
        // The DefaultTheme rule resets color and style but keeps the size and font from the other
        // rules.
        Assert.Equal((32, Color.white, FontStyle.Normal, font), (label.fontSize, label.color, label.fontStyle, label.font));
    }

    [Fact]
    public void UIExtensions_ShowAndHide()
    {
        var group = new GameObject("group").AddComponent<CanvasGroup>();
        group.Hide();
        // Hide turns the group fully off: alpha 0, not interactable and not blocking raycasts.
        Assert.Equal((0f, false, false, false), (group.alpha, group.interactable, group.blocksRaycasts, group.IsActive()));
        group.Show();
        Assert.Equal((1f, true, true, true), (group.alpha, group.interactable, group.blocksRaycasts, group.IsActive()));
        group.alpha = 0.99f;
        // Only full alpha counts as active; 0.99 already reads inactive.
        Assert.False(group.IsActive());

        var image = new GameObject("image").AddComponent<Image>();
        image.sprite = Resources.Load<Sprite>("Sprites/Blank");
        image.Hide();
        // Hiding an Image clears both its color and its sprite. Show restores white but does not
        // bring the sprite back.
        Assert.Equal((Color.clear, (Sprite)null), (image.color, image.sprite));
        image.Show();
        Assert.Equal((Color.white, (Sprite)null), (image.color, image.sprite));
    }

    [Fact]
    public void TransformUtility_Find_LookAt2D_ClearChilds()
    {
        var root = new GameObject("root").transform;
        Transform Child(string pName, Transform pParent)
        {
            var child = new GameObject(pName).transform;
            child.SetParent(pParent);
            return child;
        }
        var a = Child("a", root);
        var firstT = Child("t", a);
        var nestedT = Child("t", firstT);
        var secondT = Child("t", Child("b", root));
        // The search goes depth first, so the "t" under "a" is found before the one under "b".
        Assert.Same(firstT, root.RecursiveFindChild("t"));
        // FindAll does not descend into a match, so nestedT, which sits under firstT, is left out.
        Assert.Equal(new[] { firstT, secondT }, root.RecursiveFindChildAll("t"));
        Assert.Null(root.RecursiveFindChild("x"));

        root.position = new Vector3(1, 1, 0);
        // From (1,1), the direction to (1,3) is (0,2), which gives 90 degrees with +x at 0. The
        // next target, (0,1), gives (-1,0), which is 180 degrees.
        root.LookAt2D(new Vector2(1, 3));
        Assert.Equal(90, root.eulerAngles.z, 3);
        root.LookAt2D(new Vector2(0, 1));
        Assert.Equal(180, root.eulerAngles.z, 3);

        root.ClearChilds();
        // ClearChilds destroys the children, but Unity applies that at the frame, so both children
        // are still counted here.
        Assert.Equal(2, root.childCount);
        GameRun.Run("frame");
        Assert.Equal(0, root.childCount);
        // Destroying "a" also removes its descendants, such as nestedT.
        Assert.True(a == null && nestedT == null);
    }

    [Fact]
    public void TokenizedRigidbody_Tokens_Impulse_Clear()
    {
        var gameObject = Kit.Inactive("body");
        var rigidbody = gameObject.AddComponent<Rigidbody2D>();
        var body = gameObject.AddComponent<TokenizedRigidbody2D>().Set("m_initialGravityScale", 2f);
        gameObject.SetActive(true);
        // The initial gravity scale of 2 is applied when the object activates.
        Assert.Equal(2f, rigidbody.gravityScale);

        GravityScaleToken high = new(3f), low = new(0.5f), middle = new(1f);
        body.AddToken(high);
        Assert.Equal(3f, rigidbody.gravityScale);
        body.AddToken(low);
        // While high is held, the scale stays 3. Adding low, or adding and then removing middle,
        // does not change it.
        Assert.Equal(3f, rigidbody.gravityScale);
        body.AddToken(middle);
        body.RemoveToken(middle);
        Assert.Equal(3f, rigidbody.gravityScale);
        body.RemoveToken(high);
        Assert.Equal(0.5f, rigidbody.gravityScale);
        body.RemoveToken(low);
        // With high removed, the scale takes low's 0.5. With no tokens left, it returns to the
        // initial 2.
        Assert.Equal(2f, rigidbody.gravityScale);

        body.AddForce(3, 4);
        body.AddForce(new Vector2(1, 0));
        // Both calls add into velocity at once with no physics step: (3,4) plus (1,0) gives (4,4).
        Assert.Equal(new Vector2(4, 4), rigidbody.velocity);
        body.ClearVelocity();
        Assert.Equal(Vector2.zero, rigidbody.velocity);

        // A token added from another script's Awake, before this one's, holds through it.
        var early = Kit.Inactive("early");
        var earlyRigidbody = early.AddComponent<Rigidbody2D>();
        early.AddComponent<TokenizedRigidbody2D>().Set("m_initialGravityScale", 2f).AddToken(high);
        early.SetActive(true);
        Assert.Equal(3f, earlyRigidbody.gravityScale);
    }

    [Fact]
    public void LayerChecker_IsGround()
    {
        var feet = Kit.Inactive("feet");
        var checker = feet.AddComponent<LayerChecker>()
            .Set("m_checkOffset", new Vector2(0, -1)).Set("m_radius", 0.2f).Set("m_targetLayer", (LayerMask)LayerMask.GetMask("Wall"));
        feet.SetActive(true);
        // The check circle sits 1 unit below the feet with radius 0.2, so it spans y from -1.2 to
        // -0.8.
        Assert.False(checker.IsGround());

        new GameObject("crate").AddComponent<BoxCollider2D>().transform.position = new Vector3(0, -1.4f, 0);
        // The crate's default 1 by 1 box reaches up to -0.9 and overlaps the circle. It is still
        // ignored because it is not on the Wall layer.
        Assert.False(checker.IsGround());
        var ground = new GameObject("ground") { layer = LayerMask.NameToLayer("Wall") };
        ground.AddComponent<BoxCollider2D>();
        ground.transform.position = new Vector3(0, -1.6f, 0);
        // At -1.6, the box's top is at -1.1, inside the circle. At -1.8, the top is at -1.3, below
        // the circle's lowest point of -1.2.
        Assert.True(checker.IsGround());
        ground.transform.position = new Vector3(0, -1.8f, 0);
        Assert.False(checker.IsGround());
    }

    [Fact]
    public void AutoDestroy_AfterItsTime_NotBefore()
    {
        var effect = Kit.Inactive("effect");
        effect.AddComponent<AutoDestroy>().Set("m_time", 0.5f);
        effect.SetActive(true);
        GameRun.Run("wait 0.4");
        Assert.True(effect != null);
        GameRun.Run("wait 0.2");
        // At 0.4 s the effect is still alive. By 0.6 s its 0.5 s time has passed and it is
        // destroyed.
        Assert.True(effect == null);
    }

    [Fact]
    public void EventSystemUtility_PointerOverUI()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var image = new GameObject("button").AddComponent<Image>();
        image.transform.position = new Vector3(300, 200, 0);
        // The 100 by 40 image centred at (300,200) covers x from 250 to 350 and y from 180 to 220.
        image.rectTransform.sizeDelta = new Vector2(100, 40);
        GameRun.Run("mouse 340 210");
        Assert.True(EventSystemUtility.IsPointerOverUIElement());
        GameRun.Run("mouse 360 210");
        // At x 360 the pointer is just past the right edge.
        Assert.False(EventSystemUtility.IsPointerOverUIElement());
        GameRun.Run("mouse 340 210");
        image.raycastTarget = false;
        // The pointer is over the image again, but with raycastTarget off the image no longer
        // counts.
        Assert.False(EventSystemUtility.IsPointerOverUIElement());
        GameRun.Run("mouse 960 540");
    }
}
