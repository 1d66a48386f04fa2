// Stand-in for DOTween (DG.Tweening): linear tweens that advance on the frame loop from a hidden
// DontDestroyOnLoad object, as DOTween's own component does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public class Tween
    {
        internal object m_target;
        internal float m_duration;
        internal float m_elapsed;
        internal Action<float> m_apply;
        internal bool m_killed;
        private TweenCallback m_onUpdate;
        private TweenCallback m_onComplete;

        public Tween OnUpdate(TweenCallback action)
        {
            m_onUpdate = action;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            m_onComplete = action;
            return this;
        }

        public void Kill() => m_killed = true;

        /// <summary>Advances by one frame; a tween whose target was destroyed stops, as in DOTween's safe mode.</summary>
        internal void Step(float pDeltaTime)
        {
            if (m_target is Object target && target == null)
            {
                m_killed = true;
                return;
            }
            m_elapsed = Mathf.Min(m_elapsed + pDeltaTime, m_duration);
            // Progress goes straight into m_apply with no easing, unlike DOTween, whose default
            // ease is OutQuad.
            m_apply(m_duration <= 0 ? 1f : m_elapsed / m_duration);
            m_onUpdate?.Invoke();
            if (m_elapsed >= m_duration && !m_killed)
            {
                m_killed = true;
                m_onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static TweenRunner s_runner;

        internal static Tweener Add(object pTarget, float pDuration, Action<float> pApply)
        {
            if (s_runner == null)
            {
                var holder = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(holder);
                s_runner = holder.AddComponent<TweenRunner>();
            }
            var tween = new Tweener { m_target = pTarget, m_duration = pDuration, m_apply = pApply };
            s_tweens.Add(tween);
            return tween;
        }

        internal static void StepAll()
        {
            foreach (var tween in s_tweens.ToArray())
            {
                if (!tween.m_killed)
                    tween.Step(Time.deltaTime);
            }
            s_tweens.RemoveAll(t => t.m_killed);
        }

        internal static int Kill(object pTarget)
        {
            var killed = s_tweens.Where(t => !t.m_killed && Equals(t.m_target, pTarget)).ToArray();
            foreach (var tween in killed)
                tween.m_killed = true;
            return killed.Length;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var start = getter();
            return Add(null, duration, t => setter(start + (endValue - start) * t));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            var start = getter();
            return Add(null, duration, t => setter((int)Math.Round(start + (endValue - start) * t)));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            var start = target.position.y;
            return DOTween.Add(target, duration, t =>
            {
                var position = target.position;
                position.y = start + (endValue - start) * t;
                target.position = position;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var start = target.localScale;
            var end = new Vector3(endValue, endValue, endValue);
            return DOTween.Add(target, duration, t => target.localScale = start + (end - start) * t);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            var start = target.localScale.x;
            return DOTween.Add(target, duration, t =>
            {
                var scale = target.localScale;
                scale.x = start + (endValue - start) * t;
                target.localScale = scale;
            });
        }

        /// <summary>
        /// The complete argument is ignored, so tweens stop where they are; DOTween, given true,
        /// first sends them to their end values.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }

    /// <summary>The hidden component that advances every tween once a frame.</summary>
    public class TweenRunner : MonoBehaviour
    {
        private void Update() => DOTween.StepAll();
    }
}
