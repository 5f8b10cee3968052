// Stand-in for UnityEngine.JsonUtility (no Unity on .NET): Unity's serialization rules (public and
// [SerializeField] fields of [Serializable] types, arrays and List<T>; no properties or dictionaries)
// expressed as a Newtonsoft.Json contract resolver. Nulls are written as Unity writes them: "" for a
// string, [] for an array or list, a blank object for a serializable class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            try { return JsonConvert.DeserializeObject<T>(json, UnityContract.Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, UnityContract.Settings);
        }
    }

    sealed class UnityContract : DefaultContractResolver
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(Declared)).Where(f => !f.IsInitOnly && !f.IsNotSerialized);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool SerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            // Object references are left out of the JSON entirely, while Unity's JsonUtility
            // writes them as an instance ID.
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return false;
            Type element = ElementType(type);
            if (element != null) return ElementType(element) == null && SerializableType(element);
            if (type.Assembly == typeof(Object).Assembly) return type.IsValueType;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        internal static object Blank(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsValueType || type.IsAbstract || Fields(type).Any(f => f.FieldType == type)) return null;
            try { return Activator.CreateInstance(type, true); }
            catch (Exception) { return null; }
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return Fields(objectType).Where(f => IsSerializedField(f) && SerializableType(f.FieldType)).Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            p.ValueProvider = new NullAsBlank(p.ValueProvider, p.PropertyType);
            return p;
        }

        sealed class NullAsBlank : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public NullAsBlank(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target) { return inner.GetValue(target) ?? Blank(type); }
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is discarded and no oldName property is exposed, unlike Unity's attribute,
        /// and nothing here matches JSON by it.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
