// Engine stand-in: UnityEngine.JsonUtility with the engine's serialization rules: public and [SerializeField]
// fields of [Serializable] types, arrays and List<T>, enums as numbers, nested serializable types, no
// dictionaries, no properties. An object reference is read from a Resources path (the shipped data's form).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            if (!prettyPrint) return sb.ToString();
            using var doc = JsonDocument.Parse(sb.ToString());
            using var ms = new MemoryStream();
            // Unity's pretty print indents by four spaces, while this stub re-indents through
            // Utf8JsonWriter, whose indent is two spaces, so pretty-printed output differs in
            // layout from the engine's.
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true })) doc.WriteTo(w);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = SerializedFields.New(type);
            using var doc = JsonDocument.Parse(json);
            return ReadObject(doc.RootElement, obj, 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, objectToOverwrite, 0);
        }

        #region write

        private static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in SerializedFields.Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
            }
            sb.Append('}');
        }

        private static void WriteValue(StringBuilder sb, object v, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                sb.Append("{\"instanceID\":").Append(Object.IsAlive(v as Object) ? ((Object)v).GetInstanceID() : 0).Append('}');
                return;
            }
            var elem = SerializedFields.ElementType(type);
            if (elem != null)
            {
                sb.Append('[');
                if (v is IEnumerable items)
                {
                    bool first = true;
                    foreach (var item in items)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, item, elem, depth);
                    }
                }
                sb.Append(']');
                return;
            }
            switch (v)
            {
                case string s: WriteString(sb, s); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
                case Enum e: sb.Append(Convert.ToInt64(e, CultureInfo.InvariantCulture)); return;
                case char c: sb.Append((int)c); return;
                case IConvertible n when type.IsPrimitive: sb.Append(n.ToString(CultureInfo.InvariantCulture)); return;
            }
            if (type == typeof(string)) { sb.Append("\"\""); return; }
            if (depth > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v ?? SerializedFields.New(type), depth);
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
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
            sb.Append('"');
        }

        #endregion

        #region read

        internal static object ReadObject(JsonElement el, object target, int depth)
        {
            if (el.ValueKind != JsonValueKind.Object) return target;
            var fields = SerializedFields.Fields(target.GetType()).ToDictionary(f => f.Name);
            foreach (var prop in el.EnumerateObject())
            {
                if (!fields.TryGetValue(prop.Name, out var f)) continue;
                var current = f.GetValue(target);
                f.SetValue(target, ReadValue(prop.Value, f.FieldType, current, depth + 1));
            }
            return target;
        }

        internal static object ReadValue(JsonElement el, Type type, object current, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return el.ValueKind == JsonValueKind.String ? Resources.Load(el.GetString(), type) : null;
            var elem = SerializedFields.ElementType(type);
            if (elem != null)
            {
                var items = el.ValueKind == JsonValueKind.Array
                    ? el.EnumerateArray().Select(e => ReadValue(e, elem, null, depth)).ToList()
                    : new List<object>();
                return SerializedFields.MakeCollection(type, elem, items);
            }
            if (type == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : current;
            if (type == typeof(bool)) return el.ValueKind == JsonValueKind.True || (el.ValueKind != JsonValueKind.False && current is true);
            if (type.IsEnum) return el.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, el.GetInt64()) : current ?? Activator.CreateInstance(type);
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (el.ValueKind != JsonValueKind.Number) return current ?? Activator.CreateInstance(type);
                if (type == typeof(float)) return el.GetSingle();
                if (type == typeof(long)) return el.GetInt64();
                if (type == typeof(ulong)) return el.GetUInt64();
                if (type == typeof(char)) return (char)el.GetInt32();
                return Convert.ChangeType(el.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (depth > 10) return current;
            var target = current ?? SerializedFields.New(type);
            return ReadObject(el, target, depth);
        }

        #endregion
    }

    /// <summary>The engine's rules for which fields are serialized; shared by JsonUtility, Instantiate and prefab views.</summary>
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new();

        internal static FieldInfo[] Fields(Type type)
        {
            if (Cache.TryGetValue(type, out var fields)) return fields;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
                chain.Insert(0, t);
            fields = chain
                .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializable(f.FieldType))
                .ToArray();
            Cache[type] = fields;
            return fields;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            var elem = ElementType(t);
            if (elem != null) return ElementType(elem) == null && IsSerializable(elem);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static object MakeCollection(Type type, Type elem, IList<object> items)
        {
            if (type.IsArray)
            {
                var arr = Array.CreateInstance(elem, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (var i in items) list.Add(i);
            return list;
        }

        internal static object New(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>A serialized copy of a value, with object references passed through map (the engine's Instantiate).</summary>
        internal static object Copy(object v, Type type, Func<Object, Object> map, int depth = 0)
        {
            if (v == null) return null;
            if (v is Object o) return map(o);
            if (v is string || type.IsPrimitive || type.IsEnum || v.GetType().IsPrimitive) return v;
            var elem = ElementType(type);
            if (elem != null)
                return MakeCollection(type, elem, ((IEnumerable)v).Cast<object>().Select(i => Copy(i, elem, map, depth + 1)).ToList());
            if (depth > 10 || !IsSerializable(type)) return v;
            // The copy is made from the value's runtime type, so a derived instance held in a
            // field keeps its derived type and extra fields; the engine serializes plain
            // serializable fields by their declared type and would give the clone an object of the
            // declared type.
            var copy = New(v.GetType());
            foreach (var f in Fields(v.GetType())) f.SetValue(copy, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
