/*
 * Unit tests for the shared library types: the service container, emitters, game events, object
 * pools, the list-backed queue and stack, Pair, collection and type helpers, resource lookup, file
 * saving and the binary serializer. Kit holds set-up helpers that other test classes also use. It
 * can load an empty scene, create inactive objects, set non-public fields by reflection, and
 * install a global service provider around a given logger. Most tests here build their objects
 * directly without a scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DependencyInjection;
using UnityEngine;
using Xunit;

/// <summary>Set-up shared by the library, helper, entity and quest tests.</summary>
static class Kit
{
    /// <summary>An empty scene: only DontDestroyOnLoad objects are left.</summary>
    public static void CleanScene()
    {
        // Registering an empty scene factory and loading it replaces the current scene, so only
        // DontDestroyOnLoad objects survive.
        PlayerHost.RegisterScene("TestEmpty", () => { });
        PlayerHost.LoadScene("TestEmpty");
    }

    /// <summary>Inactive, so fields can be set before Awake runs on SetActive(true).</summary>
    public static GameObject Inactive(string pName)
    {
        var gameObject = new GameObject(pName);
        // Deactivating the object before any component is added delays Awake until the caller has
        // set fields and calls SetActive(true).
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>Sets a serialized field as the inspector would.</summary>
    public static T Set<T>(this T pTarget, string pField, object pValue)
    {
        var type = pTarget.GetType();
        FieldInfo field;
        // GetField with these flags does not find private fields declared on a base class, so the
        // loop climbs BaseType. If no type has the field, type becomes null and the next GetField
        // throws NullReferenceException.
        while ((field = type.GetField(pField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null)
            type = type.BaseType;
        field.SetValue(pTarget, pValue);
        // Returning the target lets several Set calls be chained.
        return pTarget;
    }

    /// <summary>
    /// Builds a container whose ILogger is the given logger as a singleton, lets pMore add more
    /// services, then installs it as the global provider in place of whatever an earlier test left.
    /// </summary>
    public static void UseServices(ILogger pLogger, Action<ServiceCollection> pMore = null)
    {
        var collection = new ServiceCollection();
        collection.AssignSingleton(() => pLogger);
        pMore?.Invoke(collection);
        ServiceProvider.AssignGlobal(collection.Build());
    }
}

public class LibraryTests
{
    /// <summary>
    /// Event payload; the record's generated ToString gives the "Ping { N = 1 }" text checked in
    /// the log.
    /// </summary>
    record struct Ping(int N);

    /// <summary>
    /// A plain poolable that counts its resets; Release holds the callback the pool hands over
    /// through SetRelease.
    /// </summary>
    class Token : IPoolable
    {
        public Action Release;
        public int Resets;
        public void SetRelease(Action pRelease) => Release = pRelease;
    }

    /// <summary>
    /// The MonoBehaviour counterpart of Token, needed by UnityObjectBag.
    /// </summary>
    class Pooled : MonoBehaviour, IPoolable
    {
        public Action Release;
        public void SetRelease(Action pRelease) => Release = pRelease;
    }

    /// <summary>
    /// Subscribes a receiver that appends each value to the returned list; disposing oToken ends
    /// the subscription.
    /// </summary>
    static List<int> Listen(IEmittable<int> pEmitter, out IDisposable oToken)
    {
        var got = new List<int>();
        oToken = pEmitter.Subscribe(new Receiver<int>(got.Add));
        return got;
    }

    [Fact]
    public void ServiceCollection_Transient_Singleton_Unassigned()
    {
        var collection = new ServiceCollection();
        collection.Assign<IInstantiator, DefaultInstantiator>();
        collection.AssignSingleton<ILogger>(() => new GameLogger(false, false));
        collection.Assign<List<ILogger>>(p => new List<ILogger> { p.GetService<ILogger>() });
        var provider = collection.Build();
        // Assign registers a transient, so every GetService makes a new instance.
        Assert.NotSame(provider.GetService<IInstantiator>(), provider.GetService<IInstantiator>());
        // The singleton is shared even by a second provider built from the same collection.
        Assert.Same(provider.GetService<ILogger>(), collection.Build().GetService<ILogger>());
        // A factory receives the provider, so it can resolve other services; here it gets the same
        // singleton.
        Assert.Same(provider.GetService<ILogger>(), provider.GetService<List<ILogger>>().Single());

        var otherProvider = new ServiceCollection().Build();
        // An empty provider throws, and the message names both the service type and the provider's
        // ID.
        var error = Assert.Throws<Exception>(() => otherProvider.GetService<IInstantiator>());
        Assert.StartsWith($"Service of IInstantiator is not assigned for {otherProvider.ID}.", error.Message);

        ServiceProvider.AssignGlobal(otherProvider);
        Assert.Same(otherProvider, ServiceProvider.Global);
    }

    [Fact]
    public void Emitters_SendCurrentAndEveryValue_UntilDisposed()
    {
        // Three emitter kinds, each started at 1 and paired with its own setter, go through the
        // same checks.
        var makers = new Func<(IEmittable<int>, Action<int>)>[]
        {
            () => { var e = new Emitter<int>(1); return (e, e.SetValue); },
            () => { var e = new EmittableValue<int>(1); return (e, e.SetValue); },
            () => { var e = new MessageRepeater<int>(1); return (e, e.OnReceive); },
        };
        foreach (var make in makers)
        {
            var (emitter, set) = make();
            // A subscriber gets the current value 1 at once, so both lists start with 1.
            var first = Listen(emitter, out var token);
            var second = Listen(emitter, out _);
            set(2);
            set(2);
            token.Dispose();
            set(3);
            // After its token is disposed the first list stops at 1, 2, 2, while the second also
            // gets 3.
            Assert.Equal(new[] { 1, 2, 2 }, first);
            Assert.Equal(new[] { 1, 2, 2, 3 }, second);
            Assert.Equal(3, emitter.LastValue);
        }
    }

    [Fact]
    public void GameEvents_FireReachesListeners_AndIsLogged()
    {
        var logger = new GameLogger(true, false);
        // Init runs inside Capture, so PlayerHost output goes to a throwaway writer while it runs.
        GameRun.Capture(logger.Init);
        Kit.UseServices(logger);
        var viaListener = new List<int>();
        var direct = new List<int>();
        EventListener<Ping> listener = null;
        // The variable is declared first so the lambda can reach its own listener and unregister
        // it.
        listener = new EventListener<Ping>(p => { viaListener.Add(p.N); listener.Unregister(); });
        listener.Register();
        // This listener is registered on the event instance directly instead of through Register.
        GameEvents<Ping>.Instance.Register(new EventListener<Ping>(p => direct.Add(p.N)));

        // The first listener unregisters itself while the event fires; the next one still gets it.
        var output = GameRun.Capture(() => GameEvents<Ping>.Instance.Fire(new Ping(1)));
        // The second fire reaches only the listener that stayed registered.
        GameEvents<Ping>.Instance.Fire(new Ping(2));

        Assert.Equal(new[] { 1 }, viaListener);
        Assert.Equal(new[] { 1, 2 }, direct);
        Assert.Contains("[Event] : Ping { N = 1 }\n", output);
    }

    [Fact]
    public void ObjectPool_ReusesReleased_RejectsUnknownKeys()
    {
        var pool = new ObjectPool<string, Token>();
        var made = 0;
        // The factory counts creations and the reset hook counts resets, so reuse can be told
        // apart from new objects.
        pool.AssignObject("bullet", () => { made++; return new Token(); }, t => t.Resets++, 1);
        var first = pool.SpawnObject("bullet");
        var second = pool.SpawnObject("bullet");

        // The Release callback set by the pool returns the object to it.
        first.Release();
        Assert.Same(first, pool.SpawnObject("bullet"));
        // An object spawned twice is expected to have been reset twice.
        Assert.Equal(2, first.Resets);
        // ReleaseObject by key is the other way to return an object.
        pool.ReleaseObject("bullet", second);
        Assert.True(pool.TrySpawnObject("bullet", out var again));
        Assert.Same(second, again);
        // Only two objects were ever made; both later spawns reused released ones.
        Assert.Equal(2, made);

        // TrySpawnObject reports an unknown key with false, while SpawnObject and ReleaseObject
        // throw.
        Assert.False(pool.TrySpawnObject("rocket", out _));
        Assert.Equal("rocket is unknown key", Assert.Throws<Exception>(() => pool.SpawnObject("rocket")).Message);
        Assert.Throws<Exception>(() => pool.ReleaseObject("rocket", first));
    }

    [Fact]
    public void UnityObjectBag_TakeDetaches_ReleaseParks()
    {
        // Starts from an empty scene so objects from earlier tests cannot interfere.
        Kit.CleanScene();
        var parent = new GameObject("Pool").transform;
        // The bag is prefilled with two objects parked under parent, and all of them are inactive.
        var bag = new UnityObjectBag<Pooled>(() => new GameObject("Thing").AddComponent<Pooled>(), t => { }, 2, parent);
        Assert.Equal(2, parent.childCount);
        foreach (Transform child in parent)
            Assert.False(child.gameObject.activeSelf);

        // GetObject activates the object and detaches it, so the parent keeps only the other one.
        var taken = bag.GetObject();
        Assert.True(taken.gameObject.activeInHierarchy);
        Assert.Null(taken.transform.parent);
        Assert.Equal(1, parent.childCount);

        // Release deactivates the object and parks it under the parent again.
        taken.Release();
        Assert.False(taken.gameObject.activeSelf);
        Assert.Same(parent, taken.transform.parent);
    }

    [Fact]
    public void ListQueueAndStack_Order_HiddenMethodsThrow()
    {
        var queue = new ListQueue<int>();
        var stack = new ListStack<int>();
        foreach (var i in new[] { 1, 2, 3 })
        {
            queue.Enqueue(i);
            stack.Push(i);
        }
        Assert.Equal(1, queue.Peek());
        Assert.Equal(new[] { 1, 2 }, new[] { queue.Dequeue(), queue.Dequeue() });
        Assert.Equal(3, stack.Peek());
        Assert.Equal(new[] { 3, 2 }, new[] { stack.Pop(), stack.Pop() });

        foreach (var list in new object[] { queue, stack })
        {
            // Collects the public void instance methods declared on each type, apart from Enqueue
            // and Push. These are the list operations that would break the ordering.
            var hidden = list.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.ReturnType == typeof(void) && m.Name != "Enqueue" && m.Name != "Push").ToArray();
            Assert.Equal(10, hidden.Length);
            // Each is called with 0 for int parameters and null otherwise. Invoke wraps the thrown
            // NotSupportedException in a TargetInvocationException.
            Assert.All(hidden, m => Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(
                () => m.Invoke(list, m.GetParameters().Select(p => p.ParameterType == typeof(int) ? (object)0 : null).ToArray())).InnerException));
        }
        // The throwing calls changed nothing: the queue still holds 3 and the stack still holds 1.
        Assert.Equal(new[] { 3 }, queue);
        Assert.Equal(new[] { 1 }, stack);
    }

    [Fact]
    public void Pair_SettersChangeThisCopyOnly()
    {
        var pair = new Pair<int, string>(1, "a");
        // The copy is taken before the setters run and must keep its own values.
        var copy = pair;
        pair.SetItem1(2);
        pair.SetItem2("b");
        Assert.Equal((2, "b"), (pair.Item1, pair.Item2));
        Assert.Equal((1, "a"), (copy.Item1, copy.Item2));
    }

    [Fact]
    public void CollectionUtility_RandomCoversAll_EmptyThrows()
    {
        var items = new List<int> { 4, 5, 6 };
        // 200 draws are expected to hit every element, both with RandomL on a List and with Random
        // on any IEnumerable.
        Assert.Equal(items, Enumerable.Range(0, 200).Select(_ => items.RandomL()).Distinct().OrderBy(i => i));
        Assert.Equal(items, Enumerable.Range(0, 200).Select(_ => items.Where(i => i > 0).Random()).Distinct().OrderBy(i => i));
        // An empty source throws ArgumentOutOfRangeException for both.
        Assert.Throws<ArgumentOutOfRangeException>(() => new List<int>().RandomL());
        Assert.Throws<ArgumentOutOfRangeException>(() => Enumerable.Empty<int>().Random());
    }

    [Fact]
    public void TypeUtility_IsNumericType()
    {
        // An enum value, LogTypes.Game, counts as numeric; char, bool, string and Vector2 do not.
        var numbers = new object[] { (byte)1, (sbyte)1, (short)1, (ushort)1, 1, 1u, 1L, 1UL, 1f, 1d, 1m, LogTypes.Game };
        Assert.All(numbers, o => Assert.True(o.IsNumericType(), o.GetType().Name));
        Assert.All(new object[] { 'a', true, "1", Vector2.zero }, o => Assert.False(o.IsNumericType(), o.GetType().Name));
        // Called as an extension method on null, IsNumericType throws NullReferenceException.
        Assert.Throws<NullReferenceException>(() => ((object)null).IsNumericType());
    }

    [Fact]
    public void ResourcesDB_WalkedWithAt_LeavesLoad()
    {
        var root = ResourcesDB.GetRoot();
        // At steps down one level, and each child's Path includes its parent folder.
        var sounds = root.At("Sounds");
        Assert.Equal(new[] { "Sounds/SoundSetting.asset", "Sounds/Mixer.asset" }, sounds.Select(n => n.Path));
        var setting = sounds.At("SoundSetting.asset");
        Assert.True(setting.IsLeaf);
        // A leaf's Path without its extension is the name that Resources.Load accepts.
        Assert.NotNull(Resources.Load<SoundSetting>(PathUtility.GetPathWithoutExtension(setting.Path)));
        // Only the last extension is removed: a/b.tar.gz becomes a/b.tar.
        Assert.Equal(Path.Combine("a", "b.tar"), PathUtility.GetPathWithoutExtension(Path.Combine("a", "b.tar.gz")));

        var error = Assert.Throws<KeyNotFoundException>(() => sounds.At("Music.asset"));
        // A missing key throws KeyNotFoundException naming both the key and the parent node.
        Assert.Equal("Music.asset is not found key under Sounds", error.Message);
    }

    [Fact]
    public void FileUtility_RoundTrip_MissingThrows()
    {
        // persistentDataPath comes from the per-process folder set in GameRun.Init; deleting Save
        // makes each run start empty.
        var folder = Path.Combine(Application.persistentDataPath, "Save");
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        FileUtility.Save("slot.bin", new byte[] { 1, 2, 3 });
        // The second save replaces the whole file, so Load returns 9 alone and not 9, 2, 3.
        FileUtility.Save("slot.bin", new byte[] { 9 });
        Assert.Equal(new byte[] { 9 }, FileUtility.Load("slot.bin"));
        var error = Assert.Throws<FileNotFoundException>(() => FileUtility.Load("missing.bin"));
        Assert.Contains("missing.bin", error.Message);
    }

    [Fact]
    public void BinarySerializer_RoundTrip()
    {
        var writer = new BinarySerializeWriter();
        writer.WriteInt(-7);
        writer.WriteSingle(3.25f);
        writer.WriteString("좀비 ☠ zombie");
        writer.WriteString("");
        writer.WriteInt(int.MaxValue);
        var reader = new BinarySerializeReader();
        // Values must be read back in the order they were written: a negative int, a float,
        // non-ASCII text, an empty string and int.MaxValue.
        reader.Deserialize(writer.Serialize());
        Assert.Equal(-7, reader.ReadInt());
        Assert.Equal(3.25f, reader.ReadSingle());
        Assert.Equal("좀비 ☠ zombie", reader.ReadString());
        Assert.Equal("", reader.ReadString());
        Assert.Equal(int.MaxValue, reader.ReadInt());
    }
}
