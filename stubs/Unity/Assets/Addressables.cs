// Stand-in for the Unity engine: Addressables loading of the files under the assets root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace UnityEngine.AddressableAssets
{
    /// <summary>Loads assets by path or address; every load completes at once.</summary>
    public static class Addressables
    {
        /// <summary>A missing key or a broken file gives a faulted task whose message holds the key.</summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            try
            {
                var entry = AssetStore.Acquire(key?.ToString(), typeof(TObject));
                return new AsyncOperationHandle<TObject>(Task.FromResult((TObject)(object)entry.Asset), entry);
            }
            catch (Exception e)
            {
                var error = new InvalidOperationException($"Addressables: cannot load '{key}' as {typeof(TObject).Name}: {e.Message}", e);
                Engine.Err.WriteLine(error.Message);
                return new AsyncOperationHandle<TObject>(Task.FromException<TObject>(error), null);
            }
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>The handle of one load; releasing it (once, whatever the copies) gives back its hold on the asset.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        private readonly Task<TObject> task;
        private readonly AssetStore.Lease lease;

        internal AsyncOperationHandle(Task<TObject> task, AssetStore.Entry entry)
        {
            this.task = task;
            lease = entry == null ? null : new AssetStore.Lease(entry);
        }

        public Task<TObject> Task => task ?? throw new InvalidOperationException("Attempting to use an invalid operation handle");

        public TObject Result => task != null && task.IsCompletedSuccessfully ? task.Result : default;

        public TObject WaitForCompletion() => Result;

        public void Release() => lease?.Release();
    }
}

namespace StandIn
{
    /// <summary>Maps keys to files under Engine.AssetsRoot and keeps each loaded asset while handles hold it.</summary>
    internal static class AssetStore
    {
        private const string Prefix = "Assets/Features/";

        private static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>
        {
            [".json"] = typeof(TextAsset), [".csv"] = typeof(TextAsset), [".txt"] = typeof(TextAsset),
            [".prefab"] = typeof(GameObject), [".png"] = typeof(Sprite), [".spriteatlasv2"] = typeof(SpriteAtlas),
            [".wav"] = typeof(AudioClip), [".mixer"] = typeof(AudioMixer),
        };

        private static readonly Dictionary<string, Entry> cache = new Dictionary<string, Entry>();
        private static Dictionary<string, List<string>> addresses;

        static AssetStore() => Engine.OnReset += () =>
        {
            cache.Clear();
            addresses = null;
        };

        /// <summary>A loaded asset and the number of handles holding it.</summary>
        internal sealed class Entry
        {
            public string Path;
            public Object Asset;
            public int Holds;
        }

        /// <summary>One handle's hold on an entry.</summary>
        internal sealed class Lease
        {
            private readonly Entry entry;

            public Lease(Entry entry) => this.entry = entry;

            public bool Released { get; private set; }

            public void Release()
            {
                if (Released)
                {
                    return;
                }
                Released = true;
                if (--entry.Holds <= 0 && cache.TryGetValue(entry.Path, out var held) && held == entry)
                {
                    cache.Remove(entry.Path);
                }
            }
        }

        /// <summary>The asset of that type the key names, without taking a hold (prefab asset fields).</summary>
        internal static Object Load(string key, Type type) => Get(key, type).Asset;

        /// <summary>The entry of the asset the key names, with one more hold on it.</summary>
        internal static Entry Acquire(string key, Type type)
        {
            var entry = Get(key, type);
            entry.Holds++;
            return entry;
        }

        private static Entry Get(string key, Type type)
        {
            var path = Resolve(key ?? "", type) ?? throw new KeyNotFoundException($"no {type.Name} asset has the key '{key}'");
            if (!cache.TryGetValue(path, out var entry))
            {
                entry = new Entry { Path = path, Asset = Create(path) };
                cache[path] = entry;
            }
            return entry;
        }

        /// <summary>An `Assets/Features/` path (with or without extension) or an address of addressables.json, to a file whose kind fits type.</summary>
        private static string Resolve(string key, Type type)
        {
            if (!key.StartsWith(Prefix, StringComparison.Ordinal))
            {
                addresses ??= ReadAddresses();
                return addresses.TryGetValue(key, out var paths) ? paths.Select(p => Resolve(p, type)).FirstOrDefault(p => p != null) : null;
            }
            var file = Path.GetFullPath(Path.Combine(Engine.AssetsRoot, key.Substring(Prefix.Length)));
            if (Path.HasExtension(file))
            {
                return File.Exists(file) && Fits(file, type) ? file : null;
            }
            var folder = Path.GetDirectoryName(file);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(file) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Fits(f, type))
                : null;
        }

        private static bool Fits(string file, Type type) => kinds.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out var kind) && type.IsAssignableFrom(kind);

        /// <summary>addressables.json (asset path → address) turned round: address → asset paths.</summary>
        private static Dictionary<string, List<string>> ReadAddresses()
        {
            var file = Path.Combine(Engine.AssetsRoot, "addressables.json");
            var map = new Dictionary<string, List<string>>();
            if (!File.Exists(file))
            {
                return map;
            }
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var entry in doc.RootElement.EnumerateObject())
            {
                var address = entry.Value.GetString();
                if (!map.TryGetValue(address, out var paths))
                {
                    map[address] = paths = new List<string>();
                }
                paths.Add(entry.Name);
            }
            return map;
        }

        private static Object Create(string file)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    return Prefabs.Load(file);
                case ".png":
                    return new Sprite(name);
                case ".spriteatlasv2":
                    var pictures = Directory.GetFiles(Path.GetDirectoryName(file), "*.png").OrderBy(f => f, StringComparer.Ordinal);
                    return new SpriteAtlas(name, pictures.Select(f => new Sprite(Path.GetFileNameWithoutExtension(f))));
                case ".wav":
                    return new AudioClip(name);
                case ".mixer":
                    return new AudioMixer(name);
                default:
                    return new TextAsset(File.ReadAllText(file), name);
            }
        }
    }
}
