// Stand-in for Unity's JsonUtility: ToJson/FromJson of plain [Serializable] classes with Unity's
// field rules (public or [SerializeField], not [NonSerialized], static, readonly or properties),
// for int, long, float, double, bool, string, enums (as numbers), arrays and List<T> of those, and
// nested [Serializable] classes. Compact output in field declaration order, base class first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10; // Unity's limit for nested serializable classes

        public static string ToJson(object obj)
        {
            // Unity also has a ToJson(obj, prettyPrint) overload, which this stub lacks.
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteObject(w, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            // Unity also offers FromJsonOverwrite, which this stub lacks.
            object obj = FromJson(json, typeof(T));
            return obj == null ? default(T) : (T)obj;
        }

        static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        throw new ArgumentException("JSON must represent an object type.");
                    }
                    return ReadObject(doc.RootElement, type, 0);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (marked && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Supported(f.FieldType, true))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsEnum
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static bool Supported(Type t, bool allowCollection)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                return allowCollection && Supported(element, false);
            }
            // Unity's serializer also writes other field types, such as byte, short, char, Vector3
            // and Color; this stub leaves fields of those types out of the JSON entirely.
            return t == typeof(int) || t == typeof(long) || t == typeof(float) || t == typeof(double)
                || t == typeof(bool) || t == typeof(string) || t.IsEnum || (!t.IsArray && IsSerializableClass(t));
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            // A null nested class is written with its default values, as Unity does.
            obj = obj ?? NewInstance(type);
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(w, item, element, depth);
                    }
                }
                w.WriteEndArray();
            }
            else if (t == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (t == typeof(float))
            {
                w.WriteNumberValue((float)value);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)value);
            }
            else if (t == typeof(int) || t == typeof(long) || t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else
            {
                WriteObject(w, value, t, depth + 1);
            }
        }

        private static object NewInstance(Type type)
        {
            bool hasDefault = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return hasDefault ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static object ReadObject(JsonElement e, Type type, int depth)
        {
            // Unity's FromJson rejects types derived from UnityEngine.Object, such as
            // MonoBehaviour and ScriptableObject, with an ArgumentException; here any type is
            // built, through its parameterless constructor when it has one and uninitialized
            // otherwise.
            object obj = NewInstance(type);
            if (depth > MaxDepth)
            {
                return obj;
            }
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v) && TryRead(v, f.FieldType, depth, out object value))
                {
                    f.SetValue(obj, value);
                }
            }
            return obj;
        }

        // A value of the wrong JSON kind is skipped (the field keeps its initial value), as Unity does.
        private static bool TryRead(JsonElement v, Type t, int depth, out object value)
        {
            value = null;
            Type element = ElementType(t);
            if (element != null)
            {
                if (v.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in v.EnumerateArray())
                {
                    TryRead(item, element, depth, out object x);
                    list.Add(x ?? (element.IsValueType ? Activator.CreateInstance(element) : null));
                }
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                }
                else
                {
                    value = list;
                }
                return true;
            }
            switch (v.ValueKind)
            {
                case JsonValueKind.String when t == typeof(string):
                    value = v.GetString();
                    return true;
                case JsonValueKind.True when t == typeof(bool):
                case JsonValueKind.False when t == typeof(bool):
                    value = v.GetBoolean();
                    return true;
                case JsonValueKind.Object when IsSerializableClass(t):
                    value = ReadObject(v, t, depth + 1);
                    return true;
                case JsonValueKind.Number:
                    if ((t == typeof(int) || t == typeof(long) || t.IsEnum) && v.TryGetInt64(out long n))
                    {
                        value = t.IsEnum ? Enum.ToObject(t, n) : (t == typeof(int) ? (object)(int)n : n);
                        return t != typeof(int) || (n >= int.MinValue && n <= int.MaxValue);
                    }
                    if ((t == typeof(float) || t == typeof(double)) && v.TryGetDouble(out double d))
                    {
                        value = t == typeof(float) ? (object)(float)d : d;
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }
    }
}
