// Stand-in for the Unity engine: the serializer's field rules, deep copies for Instantiate, and JsonUtility.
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
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>Which fields Unity serializes, and copies of serialized values.</summary>
    internal static class Serialization
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField] instance fields of a serializable type along the class chain, base first.</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out var fields))
                {
                    var chain = new List<Type>();
                    for (var t = type; t != null; t = t.BaseType)
                    {
                        chain.Insert(0, t);
                    }
                    fields = chain.SelectMany(t => t.GetFields(Declared))
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType, true))
                        .ToArray();
                    cache[type] = fields;
                }
                return fields;
            }
        }

        /// <summary>The field of that name nearest to the class, whatever its access.</summary>
        internal static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Declared);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>Primitives, strings, enums, engine structs and objects, [Serializable] classes, and lists or arrays of those.</summary>
        private static bool IsSerializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return allowList && (!t.IsArray || t.GetArrayRank() == 1) && IsSerializable(ElementType(t), false);
            }
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.IsValueType && t.Assembly == typeof(Object).Assembly
                || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        private static Type ElementType(Type listType) => listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];

        /// <summary>A deep copy of a serialized value; engine objects found in map are replaced, others are kept.</summary>
        internal static object Copy(object value, IDictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(Copy(item, map));
                    }
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            var result = type.IsValueType ? value : type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in Fields(type))
            {
                field.SetValue(result, Copy(field.GetValue(value), map));
            }
            return result;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Reads and writes the serialized fields of plain objects as JSON; objects are made without running a constructor.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            using var document = JsonDocument.Parse(json);
            // Any JSON value is read here, a top-level array included, unlike Unity, whose
            // FromJson throws an ArgumentException unless the JSON represents an object.
            return Read(document.RootElement, type);
        }

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
            {
                Write(writer, obj, obj.GetType());
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t == typeof(float) || t == typeof(double))
            {
                return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(e.GetInt64(), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(item => Read(item, elementType)).ToArray();
                if (t.IsArray)
                {
                    var array = Array.CreateInstance(elementType, items.Length);
                    items.CopyTo(array, 0);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            var result = RuntimeHelpers.GetUninitializedObject(t);
            foreach (var field in StandIn.Serialization.Fields(t))
            {
                if (!typeof(Object).IsAssignableFrom(field.FieldType) && e.TryGetProperty(field.Name, out var value))
                {
                    field.SetValue(result, Read(value, field.FieldType));
                }
            }
            return result;
        }

        /// <summary>Null strings are written as "", null lists as [].</summary>
        private static void Write(Utf8JsonWriter w, object value, Type t)
        {
            if (t == typeof(string))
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
            else if (t.IsEnum || t.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (var item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    Write(w, item, elementType);
                }
                w.WriteEndArray();
            }
            else if (value == null)
            {
                w.WriteNullValue();
            }
            else
            {
                w.WriteStartObject();
                foreach (var field in StandIn.Serialization.Fields(t))
                {
                    if (!typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        w.WritePropertyName(field.Name);
                        Write(w, field.GetValue(value), field.FieldType);
                    }
                }
                w.WriteEndObject();
            }
        }
    }
}
