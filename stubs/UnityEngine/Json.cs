// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields, Unity's rules, written with System.Text.Json.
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
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // FromJson builds any requested type, including MonoBehaviour and ScriptableObject
            // subclasses. Unity's JsonUtility.FromJson instead throws an ArgumentException for
            // those types and expects FromJsonOverwrite on an existing instance.
            var obj = New(type);
            FromJsonOverwrite(json, obj, type);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => FromJsonOverwrite(json, objectToOverwrite, objectToOverwrite.GetType());

        static void FromJsonOverwrite(string json, object target, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            Fill(target, type, doc.RootElement, 0);
        }

        static object New(Type type) =>
            type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.Attributes.HasFlag(FieldAttributes.NotSerialized) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Serializable(Type t)
        {
            if (IsPlain(t)) return true;
            var e = Element(t);
            if (e != null) return Element(e) == null && Serializable(e);
            // Fields typed as UnityEngine.Object or a subclass are left out of both writing and
            // reading here. Unity's JsonUtility writes such a reference as an object holding its
            // instance ID.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            return t.Attributes.HasFlag(TypeAttributes.Serializable) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            var e = Element(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, e, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); return; }
            WriteObject(w, v ?? New(t), t, depth);
        }

        static void Fill(object target, Type type, JsonElement json, int depth)
        {
            foreach (var f in Fields(type))
            {
                if (!json.TryGetProperty(f.Name, out var el)) continue;
                try { f.SetValue(target, Read(el, f.FieldType, f.GetValue(target), depth + 1)); }
                catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException) { }
            }
        }

        static object Read(JsonElement el, Type t, object existing, int depth)
        {
            if (t == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : el.ValueKind == JsonValueKind.Null ? null : el.GetRawText();
            if (t == typeof(bool)) return el.ValueKind == JsonValueKind.True || (el.ValueKind == JsonValueKind.Number && el.GetDouble() != 0);
            if (t.IsEnum)
                return el.ValueKind == JsonValueKind.String ? Enum.Parse(t, el.GetString(), true) : Enum.ToObject(t, el.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
            {
                var s = el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
                if (t == typeof(char)) return s.Length == 1 && el.ValueKind == JsonValueKind.String ? s[0] : (char)int.Parse(s, CultureInfo.InvariantCulture);
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                return Convert.ChangeType(decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            var e = Element(t);
            if (e != null)
            {
                var items = el.ValueKind == JsonValueKind.Array ? el.EnumerateArray().Select(x => Read(x, e, null, depth + 1)).ToList() : new List<object>();
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var i in items) list.Add(i);
                return list;
            }
            if (el.ValueKind != JsonValueKind.Object || depth > 10) return existing ?? New(t);
            var obj = existing ?? New(t);
            Fill(obj, t, el, depth);
            return obj;
        }
    }
}
