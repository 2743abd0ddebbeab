// Stand-in for the Unity engine's JsonUtility: public and [SerializeField] fields of the object and
// of nested [Serializable] types, arrays and List<T>; enums as numbers; object references by name
// are not serialized (null). While Resources reads a data asset, an object field given inline as an
// object naming its class ("m_Script", and "m_Name") is read as a sub-asset of that data asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// This stub provides only the overwriting of an existing object, while Unity's JsonUtility
    /// also offers ToJson and FromJson.
    /// </summary>
    public static class JsonUtility
    {
        [ThreadStatic] internal static bool readingAsset;

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            Fill(objectToOverwrite, JsonNode.Parse(json));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Object.IsSerialized(f) || (t.IsValueType && !f.IsStatic && !f.IsInitOnly && t.Namespace == "UnityEngine")) yield return f;
        }

        static object Fill(object target, JsonNode node)
        {
            if (!(node is JsonObject o)) return target;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!o.TryGetPropertyValue(f.Name, out JsonNode v)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
            return target;
        }

        static object Read(JsonNode node, Type type, object existing)
        {
            // Outside sub-asset reading, a field holding a UnityEngine.Object keeps its current
            // value in this stub, whereas Unity reads the object's instanceID reference from the
            // JSON.
            if (typeof(Object).IsAssignableFrom(type)) return readingAsset && node is JsonObject sub && sub["m_Script"] != null ? ReadSubAsset(sub, type) : existing;
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : (type == typeof(string) ? null : existing);
            if (type == typeof(string)) return node.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? Enum.Parse(type, node.GetValue<string>()) : node.GetValue<long>());
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsPrimitive || type == typeof(decimal))
            {
                JsonElement e = node.GetValue<JsonElement>();
                string text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                if (type == typeof(float) || type == typeof(double)) return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                var items = (JsonArray)node;
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType(), null), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in (JsonArray)node) list.Add(Read(item, type.GetGenericArguments()[0], null));
                return list;
            }
            object obj = existing ?? Activator.CreateInstance(type, true);
            return Fill(obj, node);
        }

        static Object ReadSubAsset(JsonObject o, Type type)
        {
            Type t = Resources.FindType(o["m_Script"].GetValue<string>());
            if (t == null || !type.IsAssignableFrom(t) || !typeof(ScriptableObject).IsAssignableFrom(t)) return null;
            var asset = ScriptableObject.CreateInstance(t, false);
            Fill(asset, o);
            if (o["m_Name"] != null) asset.name = o["m_Name"].GetValue<string>();
            ScriptableObject.Enable(asset);
            return asset;
        }
    }
}
