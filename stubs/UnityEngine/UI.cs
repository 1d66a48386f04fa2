// Stand-in for the Unity engine: uGUI (canvas groups, graphics, buttons, input fields, sliders,
// layout elements), UnityEvent, and the EventSystem's raycast of UI graphics under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

        /// <summary>Visible: active, and every canvas group above it (its own included) has alpha above 0.</summary>
        internal static bool IsVisible(GameObject pObject) =>
            pObject.activeInHierarchy && Groups(pObject).All(g => g.m_Alpha > 0);

        internal static IEnumerable<CanvasGroup> Groups(GameObject pObject)
        {
            for (var current = pObject.transform; current != null; current = current.parent)
            {
                foreach (var group in current.gameObject.GetComponents<CanvasGroup>())
                    yield return group;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> m_listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_listeners.Remove(call);
        public void RemoveAllListeners() => m_listeners.Clear();
        public void Invoke()
        {
            foreach (var listener in m_listeners.ToArray())
                listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_listeners.Remove(call);
        public void RemoveAllListeners() => m_listeners.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (var listener in m_listeners.ToArray())
                listener(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null)
                rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private Font m_Font;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public Font font { get => m_Font; set => m_Font = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable itself and under no canvas group that forbids interaction.</summary>
        public bool IsInteractable() => m_Interactable && CanvasGroup.Groups(gameObject).All(g => g.interactable);
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set => m_MinValue = value; }
        public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Clamped to the range; a change is sent to onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var next = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (next == m_Value)
                    return;
                m_Value = next;
                m_OnValueChanged.Invoke(next);
            }
        }
    }

    public class LayoutElement : Behaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance { get; set; }
    }

    public class EventSystem : Behaviour
    {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();
        public static EventSystem current => s_systems.LastOrDefault(s => s != null);

        private void OnEnable() => s_systems.Add(this);
        private void OnDisable() => s_systems.Remove(this);

        /// <summary>UI graphics that take raycasts under the pointer, inside visible canvas groups that block raycasts.</summary>
        public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (Graphic graphic in Object.FindObjectsOfType(typeof(Graphic)))
            {
                if (!graphic.enabled || !graphic.raycastTarget || graphic.rectTransform == null)
                    continue;
                if (!CanvasGroup.IsVisible(graphic.gameObject) || !CanvasGroup.Groups(graphic.gameObject).All(g => g.blocksRaycasts))
                    continue;
                if (graphic.rectTransform.ScreenRect.Contains(eventDataPointer.position))
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }
    }
}
