// Stand-in for the Unity engine: Object.Instantiate. It clones a whole hierarchy with every
// component and its serialized fields (public ones and [SerializeField] private ones), remaps
// references that point inside the original to the clone, names the clone "X(Clone)", then wakes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type pType)
        {
            if (s_fields.TryGetValue(pType, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var type = pType; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly)
                        continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        list.Add(field);
                }
            }
            return s_fields[pType] = list.ToArray();
        }

        internal static bool IsSerializableClass(Type pType) =>
            (pType.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(pType);

        public static Object Instantiate(Object pOriginal, Transform pParent, Vector3? pPosition, Quaternion? pRotation)
        {
            if (Object.IsNull(pOriginal))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (pOriginal is ScriptableObject asset)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                CopyFields(asset, copy, new Dictionary<Object, Object>());
                copy.name = asset.name + "(Clone)";
                return copy;
            }
            var source = pOriginal as GameObject ?? ((Component)pOriginal).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneHierarchy(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component original && !(original is Transform))
                    CopyFields(original, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            if (pParent != null)
                clone.transform.SetParent(pParent, false);
            if (pPosition.HasValue)
                clone.transform.position = pPosition.Value;
            if (pRotation.HasValue)
                clone.transform.rotation = pRotation.Value;
            foreach (var gameObject in map.Keys.OfType<GameObject>().Select(o => (GameObject)map[o]))
            {
                gameObject.m_isAsset = false;
                Loop.Objects.Add(gameObject);
            }
            Loop.RefreshActive(clone);
            return map[pOriginal];
        }

        private static GameObject CloneHierarchy(GameObject pSource, Dictionary<Object, Object> pMap)
        {
            var clone = new GameObject(pSource.name, true, pSource.transform is RectTransform)
            {
                layer = pSource.layer,
                tag = pSource.tag,
                m_activeSelf = pSource.m_activeSelf,
            };
            pMap[pSource] = clone;
            clone.transform.localPosition = pSource.transform.localPosition;
            clone.transform.localRotation = pSource.transform.localRotation;
            clone.transform.localScale = pSource.transform.localScale;
            // Only sizeDelta is copied for a RectTransform, so the clone loses the source's
            // anchors, pivot and anchored position, which Unity's clone keeps.
            if (pSource.transform is RectTransform rect)
                ((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
            pMap[pSource.transform] = clone.transform;
            foreach (var component in pSource.m_components)
            {
                if (component is Transform || component.m_destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.m_gameObject = clone;
                clone.m_components.Add(copy);
                pMap[component] = copy;
            }
            foreach (var child in pSource.transform.m_children)
            {
                var childClone = CloneHierarchy(child.gameObject, pMap);
                childClone.transform.m_parent = clone.transform;
                clone.transform.m_children.Add(childClone.transform);
            }
            return clone;
        }

        private static void CopyFields(object pSource, object pTarget, Dictionary<Object, Object> pMap)
        {
            foreach (var field in SerializedFields(pSource.GetType()))
            {
                var value = field.GetValue(pSource);
                if (TryCopy(value, field.FieldType, pMap, 0, out var copy))
                    field.SetValue(pTarget, copy);
            }
        }

        /// <summary>Copies a value the way Unity serializes it; false for what Unity does not serialize.</summary>
        private static bool TryCopy(object pValue, Type pType, Dictionary<Object, Object> pMap, int pDepth, out object oCopy)
        {
            oCopy = null;
            if (pDepth > 10 || typeof(Delegate).IsAssignableFrom(pType))
                return false;
            if (typeof(Object).IsAssignableFrom(pType))
            {
                oCopy = pValue is Object o && pMap.TryGetValue(o, out var mapped) ? mapped : pValue;
                return true;
            }
            // Any value type is copied whole, even a struct without [Serializable], and a null
            // array, List or [Serializable] class stays null. Unity's serializer does not copy
            // such structs, and it gives the clone an empty array or list or a default instance
            // instead of null.
            if (pType.IsValueType || pType == typeof(string) || pValue == null)
            {
                oCopy = pValue;
                return pType.IsValueType || pType == typeof(string) || pType.IsArray || IsList(pType) || IsSerializableClass(pType);
            }
            if (pType.IsArray)
            {
                var source = (Array)pValue;
                var array = Array.CreateInstance(pType.GetElementType(), source.Length);
                for (var i = 0; i < source.Length; i++)
                {
                    if (TryCopy(source.GetValue(i), pType.GetElementType(), pMap, pDepth + 1, out var element))
                        array.SetValue(element, i);
                }
                oCopy = array;
                return true;
            }
            if (IsList(pType))
            {
                var list = (IList)Activator.CreateInstance(pType);
                var elementType = pType.GetGenericArguments()[0];
                foreach (var item in (IList)pValue)
                    list.Add(TryCopy(item, elementType, pMap, pDepth + 1, out var element) ? element : null);
                oCopy = list;
                return true;
            }
            // The copy takes the value's runtime type, so a derived instance stays derived;
            // Unity's serializer builds the field's declared type and drops the subclass data.
            if (!IsSerializableClass(pValue.GetType()))
                return false;
            var instance = pValue.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(pValue.GetType(), true)
                : RuntimeHelpers.GetUninitializedObject(pValue.GetType());
            CopyFieldsDeep(pValue, instance, pMap, pDepth + 1);
            oCopy = instance;
            return true;
        }

        private static void CopyFieldsDeep(object pSource, object pTarget, Dictionary<Object, Object> pMap, int pDepth)
        {
            foreach (var field in SerializedFields(pSource.GetType()))
            {
                if (TryCopy(field.GetValue(pSource), field.FieldType, pMap, pDepth, out var copy))
                    field.SetValue(pTarget, copy);
            }
        }

        private static bool IsList(Type pType) => pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>);
    }
}
