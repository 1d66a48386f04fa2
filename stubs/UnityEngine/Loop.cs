// Stand-in for the Unity engine: the player loop. It keeps the live objects, runs the lifecycle
// messages in Unity's order (Awake, OnEnable, Start, FixedUpdate with the physics step, Update,
// coroutines, LateUpdate, end-of-frame destruction), and switches scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Loop
    {
        /// <summary>
        /// Every frame advances time by this same step, and FixedUpdate runs exactly once per
        /// frame; in Unity the frame time varies, and FixedUpdate can run zero or several times in
        /// one frame.
        /// </summary>
        public const float DeltaTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<(Object target, double time)> s_pendingDestroy = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static AsyncOperation s_sceneLoad;
        internal static string ActiveScene = "";

        public static int FrameCount;
        public static double Time;

        public static void Register(GameObject pObject)
        {
            Objects.Add(pObject);
            RefreshActive(pObject);
        }

        public static IEnumerable<Object> FindObjects(Type pType)
        {
            foreach (var gameObject in Objects.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                    continue;
                if (pType.IsInstanceOfType(gameObject))
                    yield return gameObject;
                foreach (var component in gameObject.m_components.ToArray())
                {
                    if (!component.m_destroyed && pType.IsInstanceOfType(component))
                        yield return component;
                }
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type pType, string pName)
        {
            if (s_messages.TryGetValue((pType, pName), out var method))
                return method;
            for (var type = pType; type != null && method == null; type = type.BaseType)
            {
                method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == pName && !m.IsGenericMethod && m.GetParameters().Length <= 1);
            }
            s_messages[(pType, pName)] = method;
            return method;
        }

        /// <summary>Calls a message method by name, private ones included; an exception is logged, as Unity does.</summary>
        internal static void Send(Component pComponent, string pName, object pArgument = null)
        {
            var method = FindMessage(pComponent.GetType(), pName);
            if (method == null)
                return;
            try
            {
                var result = method.Invoke(pComponent, method.GetParameters().Length == 0 ? null : new[] { pArgument });
                // Any message that returns an IEnumerator runs as a coroutine here; Unity does
                // this for Start and event messages such as collisions, not for Awake or Update.
                if (result is IEnumerator routine && pComponent is MonoBehaviour behaviour)
                    StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---- activation ----

        internal static void Wake(Component pComponent)
        {
            if (!pComponent.m_awoken)
            {
                pComponent.m_awoken = true;
                Send(pComponent, "Awake");
            }
            if (!pComponent.m_destroyed && pComponent.gameObject.activeInHierarchy && pComponent.IsEnabledForLifecycle && !pComponent.m_enabledCalled)
            {
                pComponent.m_enabledCalled = true;
                Send(pComponent, "OnEnable");
            }
        }

        private static void Sleep(Component pComponent)
        {
            if (!pComponent.m_enabledCalled)
                return;
            pComponent.m_enabledCalled = false;
            Send(pComponent, "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to the parts of a hierarchy whose activeInHierarchy changed.</summary>
        public static void RefreshActive(GameObject pObject)
        {
            if (pObject.m_isAsset || pObject.m_destroyed)
                return;
            var now = pObject.activeInHierarchy;
            if (now != pObject.m_activeSeen)
            {
                pObject.m_activeSeen = now;
                foreach (var component in pObject.m_components.ToArray())
                {
                    if (now)
                    {
                        Wake(component);
                    }
                    else
                    {
                        Sleep(component);
                        if (component is Collider2D collider)
                            Physics2D.Remove(collider);
                    }
                }
                if (!now)
                    s_coroutines.RemoveAll(c => c.m_owner != null && c.m_owner.gameObject == pObject && (c.m_done = true));
            }
            foreach (var child in pObject.transform.m_children.ToArray())
                RefreshActive(child.gameObject);
        }

        public static void RefreshEnabled(Behaviour pBehaviour)
        {
            if (!pBehaviour.m_awoken || !pBehaviour.gameObject.activeInHierarchy)
                return;
            if (pBehaviour.enabled)
                Wake(pBehaviour);
            else
            {
                Sleep(pBehaviour);
                if (pBehaviour is Collider2D collider)
                    Physics2D.Remove(collider);
            }
        }

        // ---- destruction ----

        public static void Destroy(Object pObject, float pDelay)
        {
            if (Object.IsNull(pObject))
                return;
            s_pendingDestroy.Add((pObject, Time + pDelay));
        }

        public static void DestroyNow(Object pObject)
        {
            if (Object.IsNull(pObject))
                return;
            switch (pObject)
            {
                case GameObject gameObject:
                    DestroyHierarchy(gameObject, true);
                    break;
                case Transform transform:
                    DestroyHierarchy(transform.gameObject, true);
                    break;
                case Component component:
                    Sleep(component);
                    if (component is Collider2D collider)
                        Physics2D.Remove(collider);
                    if (component.m_awoken)
                        Send(component, "OnDestroy");
                    component.gameObject.m_components.Remove(component);
                    component.m_destroyed = true;
                    s_coroutines.RemoveAll(c => c.m_owner == component && (c.m_done = true));
                    break;
                default:
                    pObject.m_destroyed = true;
                    break;
            }
        }

        private static void DestroyHierarchy(GameObject pObject, bool pDetach)
        {
            if (pObject.m_destroyed)
                return;
            if (pObject.m_activeSeen)
            {
                foreach (var component in pObject.m_components.ToArray())
                {
                    Sleep(component);
                    if (component is Collider2D collider)
                        Physics2D.Remove(collider);
                }
            }
            foreach (var component in pObject.m_components.ToArray())
            {
                if (component.m_awoken)
                    Send(component, "OnDestroy");
            }
            foreach (var child in pObject.transform.m_children.ToArray())
                DestroyHierarchy(child.gameObject, false);
            if (pDetach)
                pObject.transform.m_parent?.m_children.Remove(pObject.transform);
            s_coroutines.RemoveAll(c => c.m_owner != null && c.m_owner.gameObject == pObject && (c.m_done = true));
            foreach (var component in pObject.m_components)
                component.m_destroyed = true;
            pObject.m_destroyed = true;
            pObject.m_activeSeen = false;
            Objects.Remove(pObject);
        }

        public static void DontDestroyOnLoad(Object pTarget)
        {
            var gameObject = pTarget as GameObject ?? (pTarget as Component)?.gameObject;
            if (gameObject != null)
                gameObject.transform.root.gameObject.m_keepOnLoad = true;
        }

        // ---- coroutines ----

        public static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            if (pRoutine == null)
                return null;
            if (!pOwner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{pOwner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_owner = pOwner, m_routine = pRoutine };
            s_coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        public static void StopCoroutine(Coroutine pCoroutine)
        {
            if (pCoroutine != null)
                pCoroutine.m_done = true;
        }

        public static void StopCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            foreach (var coroutine in s_coroutines.Where(c => c.m_owner == pOwner && c.m_routine == pRoutine))
                coroutine.m_done = true;
        }

        public static void StopAllCoroutines(MonoBehaviour pOwner)
        {
            foreach (var coroutine in s_coroutines.Where(c => c.m_owner == pOwner))
                coroutine.m_done = true;
        }

        private static void Advance(Coroutine pCoroutine)
        {
            try
            {
                if (!pCoroutine.m_routine.MoveNext())
                {
                    pCoroutine.m_done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                pCoroutine.m_done = true;
                Debug.LogException(e);
                return;
            }
            var wait = pCoroutine.m_routine.Current;
            if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
                wait = StartCoroutine(pCoroutine.m_owner, nested);
            pCoroutine.m_wait = wait;
            pCoroutine.m_yieldFrame = FrameCount;
            if (wait is WaitForSeconds seconds)
                pCoroutine.m_resumeAt = Time + seconds.m_Seconds;
        }

        private static bool IsReady(Coroutine pCoroutine)
        {
            if (FrameCount <= pCoroutine.m_yieldFrame)
                return false;
            switch (pCoroutine.m_wait)
            {
                case WaitForSeconds _: return Time >= pCoroutine.m_resumeAt - 1e-9;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine nested: return nested.m_done;
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        private static void StepCoroutines()
        {
            foreach (var coroutine in s_coroutines.ToArray())
            {
                if (coroutine.m_done)
                    continue;
                if (coroutine.m_owner == null || !coroutine.m_owner.gameObject.activeInHierarchy)
                {
                    coroutine.m_done = true;
                    continue;
                }
                if (IsReady(coroutine))
                    Advance(coroutine);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- the frame ----

        private static IEnumerable<Component> LiveComponents()
        {
            foreach (var gameObject in Objects.ToArray())
            {
                foreach (var component in gameObject.m_components.ToArray())
                {
                    if (!component.m_destroyed && component.m_awoken && component.IsEnabledForLifecycle && component.gameObject.activeInHierarchy)
                        yield return component;
                }
            }
        }

        private static void RunStarts()
        {
            foreach (var component in LiveComponents())
            {
                if (component.m_started || !(component is MonoBehaviour))
                    continue;
                component.m_started = true;
                Send(component, "Start");
            }
        }

        private static void SendAll(string pMessage)
        {
            foreach (var component in LiveComponents())
            {
                if (component is MonoBehaviour && component.m_started && !component.m_destroyed && component.IsEnabledForLifecycle && component.gameObject.activeInHierarchy)
                    Send(component, pMessage);
            }
        }

        public static void RunFrame()
        {
            // Activation takes a fixed number of frames here. A request made in frame 5 sets
            // progress to 0.9 at the end of frame 5. The next RunFrame fails the check (5 > 5 is
            // false). The one after, which makes frame 7, builds the scene at its start if
            // allowSceneActivation is true. In Unity the timing depends on the load work.
            if (s_sceneLoad != null && s_sceneLoad.allowSceneActivation && s_sceneLoad.progress >= 0.9f && FrameCount > s_sceneLoad.m_requestFrame)
            {
                var operation = s_sceneLoad;
                BuildScene(operation.m_sceneName);
                operation.progress = 1f;
                operation.isDone = true;
            }
            FrameCount++;
            Time += DeltaTime;
            Input.BeginFrame();

            RunStarts();
            SendAll("FixedUpdate");
            Physics2D.Simulate(DeltaTime);
            RunStarts();
            SendAll("Update");
            StepCoroutines();
            RunStarts();
            SendAll("LateUpdate");

            if (s_sceneLoad != null && s_sceneLoad.progress < 0.9f)
                s_sceneLoad.progress = 0.9f;
            foreach (var pending in s_pendingDestroy.ToArray())
            {
                if (pending.time > Time + 1e-9)
                    continue;
                s_pendingDestroy.Remove(pending);
                DestroyNow(pending.target);
            }
        }

        // ---- scenes ----

        public static AsyncOperation RequestScene(string pName)
        {
            if (!Scenes.ContainsKey(pName))
            {
                Debug.LogError($"Scene '{pName}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            // A new request replaces any pending one, and the replaced operation never finishes;
            // Unity queues several async loads and completes each in turn.
            s_sceneLoad = new AsyncOperation { m_sceneName = pName, m_requestFrame = FrameCount };
            return s_sceneLoad;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the named scene.</summary>
        public static void BuildScene(string pName)
        {
            s_sceneLoad = null;
            foreach (var gameObject in Objects.Where(o => o.transform.parent == null && !o.m_keepOnLoad).ToArray())
                DestroyHierarchy(gameObject, true);
            s_pendingDestroy.RemoveAll(p => Object.IsNull(p.target));
            ActiveScene = pName;
            Scenes[pName].Invoke();
        }
    }
}
