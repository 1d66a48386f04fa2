// Stand-in for the Unity engine: Transform and RectTransform, with the parent's transform applied
// to world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        [NonSerialized] private Vector3 m_localPosition;
        [NonSerialized] private Quaternion m_localRotation = Quaternion.identity;
        [NonSerialized] private Vector3 m_localScale = Vector3.one;

        internal void CopyFrom(Transform pOther)
        {
            m_localPosition = pOther.m_localPosition;
            m_localRotation = pOther.m_localRotation;
            m_localScale = pOther.m_localScale;
            m_gameObject = pOther.m_gameObject;
            m_parent = pOther.m_parent;
            if (m_parent != null)
                m_parent.m_children[m_parent.m_children.IndexOf(pOther)] = this;
            foreach (var child in pOther.m_children)
            {
                child.m_parent = this;
                m_children.Add(child);
            }
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 pPoint)
        {
            var local = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, pPoint);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 pPoint)
        {
            var inParent = m_parent == null ? pPoint : m_parent.InverseTransformPoint(pPoint);
            var unrotated = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
            return new Vector3(Divide(unrotated.x, m_localScale.x), Divide(unrotated.y, m_localScale.y), Divide(unrotated.z, m_localScale.z));
        }

        private static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        internal Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform pParent) => SetParent(pParent, true);

        public void SetParent(Transform pParent, bool worldPositionStays)
        {
            if (pParent == m_parent)
                return;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            m_parent?.m_children.Remove(this);
            m_parent = pParent;
            pParent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = pParent == null ? Vector3.one : pParent.lossyScale;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Loop.RefreshActive(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
                return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Math.Clamp(index, 0, m_parent.m_children.Count), this);
        }

        /// <summary>A name, or a path of names joined by '/', among the children.</summary>
        public Transform Find(string pPath)
        {
            var current = this;
            foreach (var part in pPath.Split('/'))
            {
                current = current.m_children.Find(child => child.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [NonSerialized] private Vector2 m_sizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Rect rect => new Rect(-m_sizeDelta.x / 2, -m_sizeDelta.y / 2, m_sizeDelta.x, m_sizeDelta.y);

        /// <summary>The rectangle on the screen, in pixels: UI objects are placed in screen space.</summary>
        internal Rect ScreenRect
        {
            get
            {
                var scale = lossyScale;
                var size = new Vector2(Mathf.Abs(m_sizeDelta.x * scale.x), Mathf.Abs(m_sizeDelta.y * scale.y));
                var center = position;
                return new Rect(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y);
            }
        }
    }
}
