// Stand-in for the Unity engine's JsonUtility, written over System.Text.Json with Unity's rules: public or
// [SerializeField] fields of primitive, string, enum, [Serializable] or array/List types; a missing key leaves
// the field as it is; null strings are written as "" and null objects as their defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var target = Create(type);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object target)
        {
            using (var doc = JsonDocument.Parse(json))
                Overwrite(doc.RootElement, target);
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj);
            if (!prettyPrint) return sb.ToString();
            using (var doc = JsonDocument.Parse(sb.ToString()))
                return JsonSerializer.Serialize(doc.RootElement, new JsonSerializerOptions { WriteIndented = true });
        }

        static object Create(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsValueType) return Activator.CreateInstance(type);
            // A ScriptableObject type gets a new instance here, while Unity's FromJson rejects
            // types derived from UnityEngine.Object with an ArgumentException and only
            // FromJsonOverwrite accepts them.
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>What Unity's serializer gives a new component or asset: serialized strings "", arrays and
        /// lists empty, [Serializable] objects made (seven levels deep at most).</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType) continue;
                if (f.FieldType == typeof(string)) f.SetValue(target, "");
                else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else
                {
                    var value = Create(f.FieldType);
                    if (!f.FieldType.IsGenericType) FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject)
                && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Supported(f.FieldType)) yield return f;
                }
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            // Nested arrays and lists (an array of arrays, a List of Lists) pass this check and
            // are read and written, while Unity's serializer skips such fields.
            if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Supported(t.GetGenericArguments()[0]);
            // Fields referring to a UnityEngine.Object are left out of reading and writing in this
            // stub, while Unity's JsonUtility writes them as an instance ID.
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t == typeof(DateTime) || t == typeof(decimal) || typeof(IDictionary).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface;
        }

        static void Overwrite(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var v)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
        }

        static object Read(JsonElement v, Type type, object current)
        {
            if (type == typeof(string))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            if (type == typeof(bool))
                return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.String && v.GetString() == "true")
                    || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (type.IsPrimitive || type.IsEnum)
            {
                double d;
                if (v.ValueKind == JsonValueKind.Number) d = v.GetDouble();
                else if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed)) d = parsed;
                else return current ?? Activator.CreateInstance(type);
                if (type.IsEnum) return Enum.ToObject(type, (long)d);
                if (type == typeof(float)) return (float)d;
                if (type == typeof(double)) return d;
                return Convert.ChangeType(Math.Truncate(d), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(x, elementType, null)).ToList() : new List<object>();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) return current ?? Create(type);
            var obj = current ?? Create(type);
            Overwrite(v, obj);
            return obj;
        }

        static void WriteObject(StringBuilder sb, object obj)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type)
        {
            if (type == typeof(string)) WriteString(sb, (string)value ?? "");
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(float)) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(char)) WriteString(sb, value.ToString());
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (type.IsArray || type.IsGenericType)
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                foreach (var item in (IEnumerable)value ?? new object[0])
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteValue(sb, item, elementType);
                }
                sb.Append(']');
            }
            else WriteObject(sb, value ?? Create(type));
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
