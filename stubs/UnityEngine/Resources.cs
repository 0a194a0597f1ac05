// Stand-in for Unity's assets and data: Resources, TextAsset, ScriptableObject, PlayerPrefs (a JSON file) and JsonUtility (Newtonsoft.Json with Unity's field rules).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // A file Resources/<path>.<any extension> next to the program is a TextAsset; anything else comes from the host's prefabs.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                var name = Path.GetFileName(path);
                var files = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*") : new string[0];
                if (files.Length > 0)
                {
                    return new TextAsset(name, File.ReadAllBytes(files[0]));
                }
            }
            var found = Engine.LoadPrefab(path);
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }

        // Every component of the type that is not destroyed, active or not.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.objects.Where(go => !go.destroyed).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string file => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values => values = values
            ?? (File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>());

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, object value)
        {
            Values[key] = value is int i ? (long)i : value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Every set rewrites the whole file at once here, unlike Unity, which writes prefs to
            // disk on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        internal static void Reset() => values = null;
    }

    public static class JsonUtility
    {
        // Nulls are neither written nor read: Unity writes defaults for them, so a reader keeps its own.
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityFields(), NullValueHandling = NullValueHandling.Ignore };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            // Any value goes to Json.NET as it is, so an array or primitive comes out as a JSON
            // array or value here, whereas Unity's JsonUtility writes their public instance fields
            // and gives an empty object.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        // A user class or struct marked [Serializable] (BCL types such as Dictionary are not serialized by Unity).
        internal static bool IsSerializableClass(Type type)
        {
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace ?? "").StartsWith("System");
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract
                && (IsSerializableClass(type) || type.IsValueType && type.Namespace == "UnityEngine");
        }

        // Unity's rules: fields only (public, or [SerializeField]), not static, readonly or [NonSerialized], of serializable types; base fields first.
        sealed class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    members.InsertRange(0, Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)));
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                if (property.PropertyType.IsArray || property.PropertyType.IsGenericType)
                {
                    property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                }
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                bool hasDefault = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                contract.DefaultCreator = () => hasDefault ? Activator.CreateInstance(objectType, true) : FormatterServices.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }
        }
    }
}
