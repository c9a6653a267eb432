// Replacement for the ItemManager library, compiled into the plug-in: items and plain prefabs from
// the plug-in's embedded asset bundle join ObjectDB and ZNetScene as the game starts, and their
// English names join the game's text table.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace ItemManager;

public class LocalizeKey
{
    public readonly string Key;
    public LocalizeKey(string key) => Key = key;
    public void English(string text) => Localization.instance.AddWord(Key, text);
}

public class Item
{
    private static readonly List<GameObject> items = new();
    public readonly GameObject Prefab;
    public readonly LocalizeKey Name;
    public readonly LocalizeKey Description;

    // A prefab that the bundle lacks fails for this item alone.
    public Item(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
        Name = new LocalizeKey("$item_" + prefabName.ToLowerInvariant());
        Description = new LocalizeKey(Name.Key + "_description");
        ItemDrop drop = Prefab != null ? Prefab.GetComponent<ItemDrop>() : null;
        if (drop == null) return;
        drop.m_itemData.m_shared.m_name = Name.Key;
        drop.m_itemData.m_shared.m_description = Description.Key;
        items.Add(Prefab);
    }

    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
    private static class AddToObjectDB
    {
        private static void Prefix(ObjectDB __instance) => __instance.m_items.AddRange(items.Except(__instance.m_items));
    }
}

public static class PrefabManager
{
    private static readonly List<GameObject> prefabs = new();

    // The bundle is the embedded resource <folder>/<file>, loaded once.
    public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
    {
        AssetBundle bundle = AssetBundle.GetAllLoadedAssetBundles().FirstOrDefault(b => b.name == assetBundleFileName);
        if (bundle != null) return bundle;
        Assembly assembly = Assembly.GetExecutingAssembly();
        using Stream stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{folderName}.{assetBundleFileName}");
        if (stream == null) return null;
        bundle = AssetBundle.LoadFromStream(stream);
        bundle.name = assetBundleFileName;
        return bundle;
    }

    public static GameObject RegisterPrefab(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        GameObject prefab = RegisterAssetBundle(assetBundleFileName, folderName)?.LoadAsset<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError($"Prefab '{prefabName}' is not in the asset bundle '{assetBundleFileName}'.");
            return null;
        }
        prefabs.Add(prefab);
        return prefab;
    }

    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    private static class AddToZNetScene
    {
        private static void Prefix(ZNetScene __instance) => __instance.m_prefabs.AddRange(prefabs.Except(__instance.m_prefabs));
    }
}
