// Stand-in for the Unity engine: the serializer's field rules, Instantiate's deep copy and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    internal static class Serializer
    {
        // How deep nested serializable classes go, as Unity's serializer limits them.
        internal const int MaxDepth = 7;

        private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields of a type, base class fields first; engine base classes stop the walk.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (sFields)
            {
                if (sFields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var own = new List<FieldInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                        if (IsSerializable(f.FieldType, true)) own.Add(f);
                    }
                    list.InsertRange(0, own);
                }
                return sFields[type] = list.ToArray();
            }
        }

        internal static bool IsPlainClass(Type t) =>
            t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        internal static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static bool IsSerializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || (t.Attributes & TypeAttributes.Serializable) != 0;
            Type e = ElementType(t);
            if (e != null) return allowList && IsSerializable(e, false);
            return IsPlainClass(t);
        }

        internal static object Empty(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (ElementType(t) != null) return Activator.CreateInstance(t);
            if (IsPlainClass(t) && depth < MaxDepth)
            {
                object o = Activator.CreateInstance(t, true);
                FillNulls(o, depth + 1);
                return o;
            }
            return null;
        }

        // Null strings, lists, arrays and plain serializable classes become empty, as the serializer leaves them.
        internal static void FillNulls(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                object v = f.GetValue(o);
                if (v == null) f.SetValue(o, Empty(f.FieldType, depth));
                else if (IsPlainClass(f.FieldType) && depth < MaxDepth) FillNulls(v, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
            }
        }

        private static object CopyValue(object v, Type t, Dictionary<object, object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v == null) return typeof(Object).IsAssignableFrom(t) ? null : Empty(t, depth);
            Type e = ElementType(t);
            if (e != null)
            {
                var items = (IList)v;
                IList copy = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object c = CopyValue(items[i], e, map, depth);
                    if (t.IsArray) copy[i] = c; else copy.Add(c);
                }
                return copy;
            }
            if (IsPlainClass(t))
            {
                // Nested plain classes are cut off after MaxDepth, which is 7 levels in this stub;
                // Unity's serializer allows 10 levels before it stops and warns.
                if (depth >= MaxDepth) return null;
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject srcRoot = Object.GameObjectOf(original);
            if (Object.IsNull(srcRoot)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            GameObject copy = CloneTree(srcRoot.mTransform, null, map, pairs);
            copy.name = srcRoot.name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2)
            {
                Component s = pairs[i], d = pairs[i + 1];
                CopyFields(s, d, map, 0);
                if (s is Behaviour sb) ((Behaviour)d).enabled = sb.enabled;
            }
            EngineHost.sSceneRoots.Add(copy);
            EngineHost.AwakeTree(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
        {
            GameObject sg = src.mGameObject;
            var dg = new GameObject(sg.name, true);
            dg.mActiveSelf = sg.mActiveSelf;
            if (src is RectTransform) dg.mTransform.ConvertToRect();
            Transform dt = dg.mTransform;
            dt.CopyFrom(src);
            dt.mParent = parent;
            if (parent != null) parent.mChildren.Add(dt);
            map[sg] = dg;
            map[src] = dt;
            foreach (Component c in sg.mComponents)
            {
                if (c.mDestroyed || c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.mGameObject = dg;
                dg.mComponents.Add(d);
                map[c] = d;
                pairs.Add(c);
                pairs.Add(d);
            }
            foreach (Transform child in src.mChildren) CloneTree(child, dt, map, pairs);
            return dg;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonWriterOptions sCompact = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true };
        private static readonly JsonWriterOptions sPretty = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Indented = true, IndentSize = 4, SkipValidation = true };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, prettyPrint ? sPretty : sCompact)) WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v == null ? 0 : v.GetHashCode());
                w.WriteEndObject();
                return;
            }
            if (v == null) v = Serializer.Empty(t, depth);
            if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (v is string s) w.WriteStringValue(s);
            else if (v is bool b) w.WriteBooleanValue(b);
            else if (v is float || v is double)
            {
                double d = Convert.ToDouble(v);
                if (double.IsFinite(d)) { if (v is float fl) w.WriteNumberValue(fl); else w.WriteNumberValue(d); }
                else w.WriteNumberValue(0);
            }
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (Serializer.ElementType(t) is Type e)
            {
                w.WriteStartArray();
                foreach (object item in (IList)v) WriteValue(w, item, e, depth);
                w.WriteEndArray();
            }
            else if (v == null || depth >= Serializer.MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, v, depth + 1);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (!(node is JsonObject jo)) throw new ArgumentException("JSON must represent an object type.");
            object obj = Activator.CreateInstance(type, true);
            ReadObject(jo, obj);
            return obj;
        }

        private static void ReadObject(JsonObject jo, object obj)
        {
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
            {
                if (!jo.TryGetPropertyValue(f.Name, out JsonNode n) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (ReadValue(n, f.FieldType, out object v)) f.SetValue(obj, v);
            }
        }

        private static bool ReadValue(JsonNode n, Type t, out object v)
        {
            v = null;
            if (n == null) return false;
            Type e = Serializer.ElementType(t);
            if (e != null)
            {
                if (!(n is JsonArray arr)) return false;
                var items = new List<object>();
                foreach (JsonNode item in arr)
                {
                    if (ReadValue(item, e, out object x)) items.Add(x);
                }
                IList list = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                }
                v = list;
                return true;
            }
            if (n is JsonObject o)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return false;
                v = Activator.CreateInstance(t, true);
                ReadObject(o, v);
                return true;
            }
            if (!(n is JsonValue jv) || !jv.TryGetValue(out JsonElement el)) return false;
            if (t == typeof(string))
            {
                if (el.ValueKind != JsonValueKind.String) return false;
                v = el.GetString();
            }
            else if (t == typeof(bool))
            {
                if (el.ValueKind != JsonValueKind.True && el.ValueKind != JsonValueKind.False) return false;
                v = el.GetBoolean();
            }
            else if (el.ValueKind == JsonValueKind.Number && (t.IsPrimitive || t.IsEnum))
            {
                double d = el.GetDouble();
                v = t.IsEnum ? Enum.ToObject(t, (long)d) : t == typeof(float) || t == typeof(double) ? Convert.ChangeType(d, t) : Convert.ChangeType(Math.Truncate(d), t);
            }
            else return false;
            return true;
        }
    }
}
