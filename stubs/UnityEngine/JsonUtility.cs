// Stand-in for Unity's UnityEngine.JsonUtility (not the engine): public (and [SerializeField]) fields to and from JSON, the work done by LitJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var w = new JsonWriter { PrettyPrint = prettyPrint };
            Write(w, obj, obj.GetType(), 0);
            return w.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var o = Activator.CreateInstance(type, true);
            Fill(o, JsonMapper.ToObject(json));
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Fill(objectToOverwrite, JsonMapper.ToObject(json));

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) yield return f;
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static void Write(JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.Write((string)v ?? "");
            else if (t == typeof(bool)) w.Write((bool)v);
            else if (t.IsEnum || t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(ushort)) w.Write(Convert.ToInt32(v));
            else if (t == typeof(long) || t == typeof(uint)) w.Write(Convert.ToInt64(v));
            else if (t == typeof(ulong)) w.Write((ulong)v);
            else if (t == typeof(float)) w.Write(double.Parse(((float)v).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
            else if (t == typeof(double) || t == typeof(decimal)) w.Write(Convert.ToDouble(v));
            else if (typeof(Object).IsAssignableFrom(t)) { w.WriteObjectStart(); w.WritePropertyName("instanceID"); w.Write(v is Object uo && uo ? uo.GetInstanceID() : 0); w.WriteObjectEnd(); }
            else if (ElementType(t) is Type et)
            {
                w.WriteArrayStart();
                if (v != null) foreach (var e in (IEnumerable)v) Write(w, e, et, depth + 1);
                w.WriteArrayEnd();
            }
            else
            {
                // Any nested class or struct is written field by field here. Unity's serializer
                // skips a field whose custom class or struct type lacks [Serializable].
                w.WriteObjectStart();
                if (v == null && depth < 10) v = Activator.CreateInstance(t, true);
                if (v != null && depth < 10)
                    foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType, depth + 1); }
                w.WriteObjectEnd();
            }
        }

        static void Fill(object o, JsonData d)
        {
            if (d == null || !d.IsObject) return;
            var keys = ((IDictionary)d).Keys;
            foreach (var f in Fields(o.GetType()))
            {
                bool has = false;
                foreach (string k in keys) if (k == f.Name) { has = true; break; }
                if (has) f.SetValue(o, Read(d[f.Name], f.FieldType, f.GetValue(o)));
            }
        }

        static object Read(JsonData d, Type t, object current)
        {
            if (d == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (ElementType(t) is Type et)
            {
                if (!d.IsArray) return current;
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                for (int i = 0; i < d.Count; i++) list.Add(Read(d[i], et, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count); list.CopyTo(arr, 0); return arr;
            }
            if (d.IsObject)
            {
                if (typeof(Object).IsAssignableFrom(t)) return current;
                var o = current ?? Activator.CreateInstance(t, true);
                Fill(o, d);
                return o;
            }
            object raw = d.IsString ? (string)d : d.IsBoolean ? (bool)d : d.IsInt ? (int)d : d.IsLong ? (long)d : d.IsDouble ? (object)(double)d : null;
            if (raw == null) return current;
            if (t.IsEnum) return raw is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, Convert.ToInt64(raw));
            if (t == typeof(string)) return Convert.ToString(raw, CultureInfo.InvariantCulture);
            return Convert.ChangeType(raw, t, CultureInfo.InvariantCulture);
        }
    }
}
