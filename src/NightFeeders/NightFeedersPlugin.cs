using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using NightFeeders.Core;
using NightFeeders.Patches;
using ServerSync;
using UnityEngine;

namespace NightFeeders;

/// <summary>
/// The plug-in's start: BepInEx creates it on its manager object, and Awake sets every part going.
/// </summary>
[BepInPlugin(ModGUID, ModName, ModVersion)]
public class NightFeedersPlugin : BaseUnityPlugin
{
    internal const string ModName = "NightFeeders";
    internal const string ModVersion = "1.0.0";
    internal const string ModGUID = "Selririo.NightFeeders";
    internal const string BundleName = "themistfeeds";

    public static NightFeedersPlugin context;
    public static ManualLogSource NightFeedersLogger;

    private static readonly ConfigSync ConfigSync = new(ModGUID)
        { DisplayName = ModName, CurrentVersion = ModVersion, MinimumRequiredVersion = ModVersion };

    private void Awake()
    {
        context = this;
        NightFeedersLogger = Logger;
        Registration.Config.RegisterAllConfigs(Config, ModGUID);
        LogFilter.Initialize();
        FirstLoginReward.Initialize();
        Registration.Item.RegisterAll(BundleName);
        Registration.Creature.RegisterAll(BundleName);
        Registration.Piece.RegisterAll(BundleName);
        new Harmony(ModGUID).PatchAll(Assembly.GetExecutingAssembly());
        gameObject.AddComponent<NightFeederEventIndicator>();
        NightFeedersLogger.LogInfo($"{ModName} {ModVersion} loaded.");
    }

    /// <summary>
    /// The loaded asset bundle of that name, from the plug-in's embedded assets.
    /// </summary>
    public static AssetBundle GetAssetBundle(string name) => ItemManager.PrefabManager.RegisterAssetBundle(name);

    /// <summary>
    /// Binds a setting in the plug-in's config file and hands it to ServerSync.
    /// </summary>
    public ConfigEntry<T> config<T>(string group, string name, T value, string description, bool synchronizedSetting = true) =>
        config(group, name, value, new ConfigDescription(description), synchronizedSetting);

    /// <summary>
    /// Same as the string overload, with the description's acceptable values kept on the entry.
    /// </summary>
    public ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedSetting = true)
    {
        ConfigEntry<T> configEntry = Config.Bind(group, name, value, description);
        ConfigSync.AddConfigEntry(configEntry).SynchronizedConfig = synchronizedSetting;
        return configEntry;
    }
}
