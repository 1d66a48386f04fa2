// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject). Lifecycle calls go through Loop, the stand-in player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextID = 1;
        private readonly int m_instanceID = s_nextID++;
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] private string m_name;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_name;
        internal virtual void SetName(string pName) => m_name = pName;

        public int GetInstanceID() => m_instanceID;

        internal static bool IsNull(Object pObject) => ReferenceEquals(pObject, null) || pObject.m_destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object pObject) => !IsNull(pObject);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_instanceID;
        /// <summary>
        /// Uses the short type name, giving "Player (GameObject)", while Unity prints the full type
        /// name with its namespace, "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, null, null);
        /// <summary>
        /// worldPositionStays is ignored and the call is the same as the two-argument overload; in
        /// Unity, true keeps the clone at the original's world position and false places it
        /// relative to the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, position, rotation);

        public static void Destroy(Object obj, float t = 0f) => Loop.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Loop.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target) => Loop.DontDestroyOnLoad(target);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Loop.FindObjects(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Loop.FindObjects(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Loop.FindObjects(type).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;
        // The activeInHierarchy that the lifecycle calls last saw.
        [NonSerialized] internal bool m_activeSeen;
        // Assets (loaded prefabs) and clones under construction get no lifecycle calls.
        [NonSerialized] internal bool m_isAsset;
        [NonSerialized] internal bool m_keepOnLoad;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string pName, bool pAsset, bool pRect = false)
        {
            name = pName;
            m_isAsset = pAsset;
            m_transform = pRect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!pAsset)
                Loop.Register(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Always gives the active scene, whereas Unity gives the scene the object belongs to,
        /// which can differ when several scenes are loaded or the object was kept with
        /// DontDestroyOnLoad.
        /// </summary>
        public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            Loop.RefreshActive(this);
        }

        public bool CompareTag(string pTag) => tag == pTag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (needed == typeof(RectTransform))
                        MakeRectTransform();
                    else if (needed != null && GetComponent(needed) == null)
                        AddComponent(needed);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (!m_isAsset && m_activeSeen)
                Loop.Wake(component);
            return component;
        }

        internal void MakeRectTransform()
        {
            if (m_transform is RectTransform)
                return;
            var rect = new RectTransform();
            rect.CopyFrom(m_transform);
            m_components[m_components.IndexOf(m_transform)] = rect;
            m_transform.m_destroyed = true;
            m_transform = rect;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }
        private static void CollectInChildren<T>(GameObject pObject, bool pIncludeInactive, List<T> pResult)
        {
            if (!pIncludeInactive && !pObject.activeInHierarchy && !pObject.m_isAsset)
                return;
            pResult.AddRange(pObject.GetComponents<T>());
            foreach (var child in pObject.m_transform.m_children.ToArray())
                CollectInChildren(child.gameObject, pIncludeInactive, pResult);
        }
        public T GetComponentInParent<T>()
        {
            for (var current = m_transform; current != null; current = current.m_parent)
            {
                var found = current.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>
        /// Any tag string is accepted, and one no object carries gives an empty array; Unity throws
        /// a UnityException for a tag that is not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string pTag) =>
            Loop.Objects.Where(o => o.activeInHierarchy && o.tag == pTag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_enabledCalled;
        [NonSerialized] internal bool m_started;

        internal override string GetName() => m_gameObject?.name;
        internal override void SetName(string pName) => m_gameObject.name = pName;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string pTag) => m_gameObject.CompareTag(pTag);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        internal virtual bool IsEnabledForLifecycle => true;
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Loop.RefreshEnabled(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
        internal override bool IsEnabledForLifecycle => m_Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Loop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Loop.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Loop.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Loop.StopAllCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            // The new instance is named after its type here; Unity does not name a new
            // ScriptableObject after its type.
            instance.name = type.Name;
            return instance;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) => m_predicate = predicate;
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_wait;
        internal double m_resumeAt;
        internal int m_yieldFrame;
        internal bool m_done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_sceneName;
        internal int m_requestFrame;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
