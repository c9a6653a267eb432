// Stand-in for Unity's engine (UnityEngine.dll): asset bundles. A bundle here is a blank placeholder
// in plain text, one asset a line: "name: Component, Component" is a GameObject with those
// components, found by type name (an AudioSource gets a blank AudioClip of the asset's name, a
// Renderer a material on the bundle's own copy of the "Standard" shader). Assets are not in the
// scene and never wake.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            Type[] components = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(typeof(Component).IsAssignableFrom).ToArray();
            using var reader = new StreamReader(stream);
            for (string line; (line = reader.ReadLine()) != null;)
            {
                string[] parts = line.Split(':');
                if (parts.Length != 2) continue;
                var asset = new GameObject(parts[0].Trim(), false);
                foreach (string typeName in parts[1].Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
                {
                    Component c = asset.AddComponent(components.First(t => t.Name == typeName));
                    if (c is AudioSource source) source.clip = AudioClip.Create(asset.name, 1, 1, 44100, false);
                    if (c is Renderer renderer) renderer.sharedMaterial = new Material(new Shader("Standard"));
                }
                bundle.assets[asset.name] = asset;
            }
            loaded.Add(bundle);
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out Object asset) ? asset as T : null;
    }
}
