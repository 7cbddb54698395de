// Stand-in for the Unity engine: prefab assets, read from their JSON form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Builds a prefab asset: `{"name","active","components":[{"type",member: value}],"children":[…]}`.
    /// Members are set after the whole hierarchy exists, so paths may point anywhere in it.
    /// </summary>
    internal static class Prefabs
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var wasAssetMode = Engine.AssetMode;
            Engine.AssetMode = true;
            try
            {
                var entries = new List<(Component, JsonElement)>();
                var root = Build(doc.RootElement, Path.GetFileNameWithoutExtension(file), null, entries);
                foreach (var (component, entry) in entries)
                {
                    foreach (var member in entry.EnumerateObject().Where(m => m.Name != "type"))
                    {
                        try
                        {
                            Set(component, member.Name, member.Value, root);
                        }
                        catch (Exception e)
                        {
                            throw new InvalidDataException($"{component.name}: {component.GetType().Name}.{member.Name}: {e.Message}", e);
                        }
                    }
                }
                foreach (var component in root.GetComponentsInChildren<Component>(true))
                {
                    FillDefaults(component, 0);
                }
                return root;
            }
            catch (Exception e)
            {
                throw new InvalidDataException($"prefab {file}: {e.Message}", e);
            }
            finally
            {
                Engine.AssetMode = wasAssetMode;
            }
        }

        /// <summary>An entry configures a component of exactly its type that no earlier entry took (e.g. one added by RequireComponent), else adds one.</summary>
        private static GameObject Build(JsonElement node, string defaultName, Transform parent, List<(Component, JsonElement)> entries)
        {
            var go = new GameObject(node.TryGetProperty("name", out var name) ? name.GetString() : defaultName);
            if (parent != null)
            {
                go.transform.SetParent(parent);
            }
            var taken = new List<Component>();
            foreach (var entry in Items(node, "components"))
            {
                var type = FindType(entry.GetProperty("type").GetString());
                var component = Own(go).FirstOrDefault(c => c.GetType() == type && !taken.Contains(c)) ?? go.AddComponent(type);
                taken.Add(component);
                entries.Add((component, entry));
            }
            foreach (var child in Items(node, "children"))
            {
                Build(child, "GameObject", go.transform, entries);
            }
            if (node.TryGetProperty("active", out var active) && !active.GetBoolean())
            {
                go.SetActive(false);
            }
            return go;
        }

        private static IEnumerable<JsonElement> Items(JsonElement node, string name) =>
            node.TryGetProperty(name, out var items) ? items.EnumerateArray() : Enumerable.Empty<JsonElement>();

        private static IEnumerable<Component> Own(GameObject go) => go.GetComponents<Component>();

        /// <summary>A Component type by simple or full name over the loaded assemblies.</summary>
        private static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found))
            {
                return found;
            }
            var matches = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name)).ToList();
            if (matches.Count != 1)
            {
                throw new InvalidDataException(matches.Count == 0 ? $"no component type {name}" : $"component type {name} is ambiguous, give its full name");
            }
            return types[name] = matches[0];
        }

        /// <summary>Sets the field (anywhere on the class chain) or settable property of that name.</summary>
        private static void Set(object target, string name, JsonElement value, GameObject root)
        {
            var field = Serialization.FindField(target.GetType(), name);
            if (field != null)
            {
                field.SetValue(target, Convert(value, field.FieldType, field.GetValue(target), root));
                return;
            }
            var property = target.GetType().GetProperty(name, Members);
            if (property == null || !property.CanWrite)
            {
                throw new InvalidDataException($"{target.GetType().Name} has no field or property {name}");
            }
            property.SetValue(target, Convert(value, property.PropertyType, property.CanRead ? property.GetValue(target) : null, root));
        }

        private static object Convert(JsonElement value, Type type, object current, GameObject root)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(value.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(GameObject))
            {
                return Find(root, value.GetString()).gameObject;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var component = Find(root, value.GetString()).GetComponent(type);
                return component != null ? component : throw new InvalidDataException($"no {type.Name} on '{value.GetString()}'");
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return AssetStore.Load(value.GetString(), type);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var unityEvent = (UnityEventBase)(current ?? Activator.CreateInstance(type));
                unityEvent.Calls.Clear();
                unityEvent.Calls.AddRange(value.EnumerateArray().Select(call => Call(call, root)));
                return unityEvent;
            }
            if (type.IsArray || IsList(type))
            {
                var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = value.EnumerateArray().Select(item => Convert(item, itemType, null, root)).ToList();
                var result = type.IsArray ? Array.CreateInstance(itemType, items.Count) : (IList)Activator.CreateInstance(type);
                for (var i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        result[i] = items[i];
                    }
                    else
                    {
                        result.Add(items[i]);
                    }
                }
                return result;
            }
            var instance = current ?? New(type);
            foreach (var member in value.EnumerateObject())
            {
                Set(instance, member.Name, member.Value, root);
            }
            return instance;
        }

        /// <summary>A persistent call `{"target": path, "method": name, "argument": value}` on the first component there with that public method, else the GameObject.</summary>
        private static PersistentCall Call(JsonElement call, GameObject root)
        {
            var go = Find(root, call.GetProperty("target").GetString()).gameObject;
            var method = call.GetProperty("method").GetString();
            // The target is chosen by method name alone, with no check of the parameters against
            // the argument given; Unity resolves a persistent call's method by its name together
            // with the argument type of the call's mode.
            Object target = Own(go).FirstOrDefault(c => HasMethod(c.GetType(), method));
            if (target == null)
            {
                target = HasMethod(typeof(GameObject), method) ? go : throw new InvalidDataException($"nothing on '{go.name}' has a method {method}");
            }
            if (!call.TryGetProperty("argument", out var argument))
            {
                return new PersistentCall(target, method, PersistentArgument.None, null);
            }
            switch (argument.ValueKind)
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new PersistentCall(target, method, PersistentArgument.Bool, argument.GetRawText());
                case JsonValueKind.Number:
                    return new PersistentCall(target, method, PersistentArgument.Number, argument.GetRawText());
                default:
                    return new PersistentCall(target, method, PersistentArgument.String, argument.GetString());
            }
        }

        private static bool HasMethod(Type type, string method) => type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Any(m => m.Name == method);

        /// <summary>The object at a path of child names from the root ("" is the root).</summary>
        private static Transform Find(GameObject root, string path)
        {
            var current = root.transform;
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                var next = Enumerable.Range(0, current.childCount).Select(current.GetChild).FirstOrDefault(c => c.name == part);
                current = next ?? throw new InvalidDataException($"no object at '{path}'");
            }
            return current;
        }

        /// <summary>Unity never leaves serialized strings, lists or [Serializable] objects null.</summary>
        private static void FillDefaults(object target, int depth)
        {
            foreach (var field in Serialization.Fields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (value == null)
                {
                    value = type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
                        : IsList(type) || IsPlainSerializable(type) ? New(type) : null;
                    field.SetValue(target, value);
                }
                if (value != null && IsPlainSerializable(type) && depth < 7)
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsPlainSerializable(Type type) =>
            type.IsClass && !type.IsArray && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false) && !IsList(type) && type != typeof(string);

        private static object New(Type type) =>
            type.IsValueType || type.GetConstructor(Members, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
    }
}
