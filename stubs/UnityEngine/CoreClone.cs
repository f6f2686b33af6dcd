// Stand-in for Unity's Instantiate: a deep clone of the hierarchy that copies serialized fields
// (public or [SerializeField], not [NonSerialized]) and points references to objects inside the
// cloned hierarchy, including delegates in serialized lists (UnityEvent listeners), at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// An asset is copied field by field with no remapping. A GameObject or component first has its
    /// whole hierarchy rebuilt by CloneTree, which records every original-to-clone pair in a map
    /// keyed by reference. Only then are each component's serialized fields copied, so a reference
    /// to anything in the tree can be resolved to its clone. TryCopy keeps plain values and outside
    /// Objects as they are, and rebuilds arrays, List&lt;T&gt; and [Serializable] classes
    /// recursively to a depth of 10. Retarget rebinds each part of a delegate whose target was
    /// cloned, and the clone of whatever was passed is returned.
    /// </summary>
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                CopyFields(asset, copy, new Dictionary<Object, Object>(), typeof(ScriptableObject));
                copy.name = asset.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Engine.Suspend();
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && c is not Transform)
                {
                    CopyFields(c, (Component)pair.Value, map, typeof(Behaviour));
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.position = position ?? source.transform.position;
            clone.transform.rotation = rotation ?? source.transform.rotation;
            Engine.Resume(new[] { clone });
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            CopyFields(source.transform, go.transform, map, typeof(Component));
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (copy is MonoBehaviour mb)
                {
                    Engine.RegisterClone(mb);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(childClone.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies the serialized fields declared below stopAt (Behaviour.enabled included).
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type stopAt, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != stopAt.BaseType && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Object))
                {
                    break;
                }
                foreach (FieldInfo field in t.GetFields(Fields))
                {
                    if (!IsSerialized(field))
                    {
                        continue;
                    }
                    if (TryCopy(field.GetValue(from), field.FieldType, map, depth, out object value))
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo field)
        {
            if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || field.IsLiteral)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
        }

        static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null)
            {
                return !declared.IsValueType;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return true;
            }
            if (depth > 10)
            {
                return false;
            }
            if (value is Delegate d)
            {
                copy = Retarget(d, map);
                return true;
            }
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), element, map, depth + 1, out object item))
                    {
                        result.SetValue(item, i);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (object entry in (IList)value)
                {
                    if (TryCopy(entry, element, map, depth + 1, out object item))
                    {
                        result.Add(item);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object result = Activator.CreateInstance(type, true);
                CopyFields(value, result, map, typeof(object), depth + 1);
                copy = result;
                return true;
            }
            return false;
        }

        static Delegate Retarget(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                if (single.Target is Object target && map.TryGetValue(target, out Object mapped))
                {
                    part = Delegate.CreateDelegate(single.GetType(), mapped, single.Method);
                }
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
