/*
 * Declares the mod's settings as static ConfigEntry properties and binds them all in one pass.
 * RegisterAllConfigs sends each setting through SyncConfig, which hands it to the plugin's own
 * config method with true as its last argument. The LocalConfig overloads instead bind straight
 * into the plugin's BepInEx ConfigFile. Every helper returns null while the plugin context is
 * unset, so RegisterAllConfigs must run after the plugin instance exists, and no property should
 * be read before that call.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace NightFeeders.Registration;

/// <summary>
/// Numeric prefixes on section and key names make their alphabetical order match the order in which
/// they are bound in RegisterAllConfigs.
/// </summary>
public static class Config
{
    /// <summary>
    /// Each property is assigned only in RegisterAllConfigs; the null! initializer only silences
    /// nullable warnings, so the value really is null until then, and stays null if the context was
    /// missing at registration.
    /// </summary>
    public static ConfigEntry<bool> FirstLoginRewardEnabled { get; private set; } = null!;
    public static ConfigEntry<string> FirstLoginRewardPrefab { get; private set; } = null!;

    public static ConfigEntry<bool> EventEnabled { get; private set; } = null!;
    public static ConfigEntry<int> EventIntervalDays { get; private set; } = null!;
    public static ConfigEntry<bool> VanillaFogEnabled { get; private set; } = null!;
    public static ConfigEntry<float> FogDensity { get; private set; } = null!;
    public static ConfigEntry<Color> FogColor { get; private set; } = null!;
    public static ConfigEntry<bool> FogGlobal { get; private set; } = null!;
    public static ConfigEntry<string> FogBiomes { get; private set; } = null!;
    public static ConfigEntry<string> FogSFX { get; private set; } = null!;
    public static ConfigEntry<string> FogMusicPerBiome { get; private set; } = null!;
    public static ConfigEntry<bool> FogEnvironmentEnabled { get; private set; } = null!;
    public static ConfigEntry<string> FogEnvironmentName { get; private set; } = null!;

    public static ConfigEntry<bool> SpawnCreatures { get; private set; } = null!;
    public static ConfigEntry<bool> DespawnOnFogEnd { get; private set; } = null!;
    public static ConfigEntry<string> DespawnVFX { get; private set; } = null!;
    public static ConfigEntry<string> CreatureList { get; private set; } = null!;
    public static ConfigEntry<int> CreatureCountMin { get; private set; } = null!;
    public static ConfigEntry<int> CreatureCountMax { get; private set; } = null!;
    public static ConfigEntry<float> SpawnRadius { get; private set; } = null!;
    public static ConfigEntry<string> CreatureBiomes { get; private set; } = null!;

    /// <summary>
    /// Binds directly on the plugin's ConfigFile rather than through the config method SyncConfig
    /// uses; BepInEx's Bind returns the already-bound entry for a repeated section and key and
    /// loads any value saved in the file.
    /// </summary>
    public static ConfigEntry<T>? LocalConfig<T>(string section, string key, T defaultValue, string description)
    {
        if (NightFeedersPlugin.context == null) return null;
        return NightFeedersPlugin.context.Config.Bind(section, key, defaultValue, description);
    }

    /// <summary>
    /// Overload taking a ConfigDescription, which can carry an acceptable-value constraint; unlike
    /// the string overload it also returns null when the context has no ConfigFile.
    /// </summary>
    public static ConfigEntry<T>? LocalConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
    {
        if (NightFeedersPlugin.context == null || NightFeedersPlugin.context.Config == null) return null;
        return NightFeedersPlugin.context.Config.Bind(section, key, defaultValue, description);
    }

    /// <summary>
    /// Every setting in RegisterAllConfigs goes through this or the ConfigDescription overload; the
    /// entry comes from the plugin's config method called with true as its final argument, and is
    /// null when the context is unset.
    /// </summary>
    public static ConfigEntry<T>? SyncConfig<T>(string section, string key, T defaultValue, string description)
    {
        if (NightFeedersPlugin.context == null) return null;
        return NightFeedersPlugin.context.config(section, key, defaultValue, description, true);
    }

    /// <summary>
    /// Same as the string overload, but the description also carries the acceptable values.
    /// </summary>
    public static ConfigEntry<T>? SyncConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
    {
        if (NightFeedersPlugin.context == null) return null;
        return NightFeedersPlugin.context.config(section, key, defaultValue, description, true);
    }

    /// <summary>
    /// Assigns each property straight from SyncConfig without a null check, so with no plugin
    /// context every property ends up null here instead of throwing.
    /// </summary>
    public static void RegisterAllConfigs(BepInEx.Configuration.ConfigFile config, string modGuid)
    {
        FirstLoginRewardEnabled = SyncConfig("02 - First Login Reward", "01 - Enabled", true,
            "Enable first login reward system");
        // The default names the OdinOak_Seed item that Item.RegisterItems registers, which is what
        // makes the default a valid item prefab.
        FirstLoginRewardPrefab = SyncConfig("02 - First Login Reward", "02 - Reward Prefab", "OdinOak_Seed",
            "Prefab name to give to new players (must be a valid item prefab)");

        EventEnabled = SyncConfig("03 - Fog Behavior", "00 - Event Enabled", true,
            "Enable or disable the scheduled Nightfeeder mist and zombie event.");
        // AcceptableValueRange clamps out-of-range values, so a 0 or a negative number in the file
        // is read as 1, while the int.MaxValue upper bound leaves any large interval untouched.
        EventIntervalDays = SyncConfig("03 - Fog Behavior", "00 - Event Interval Days", 5,
            new ConfigDescription(
                "Nightfeeder event interval in Valheim world days. 1 = every night, 3 = every third night, 5 = every fifth night.",
                new AcceptableValueRange<int>(1, int.MaxValue)));
        FogGlobal = SyncConfig("03 - Fog Behavior", "01 - Global Fog", false,
            "If true, fog affects entire map. If false, only specific biomes listed below");
        // Biome lists are plain strings with no validator, so misspelled or unknown biome names
        // are accepted at bind time.
        FogBiomes = SyncConfig("03 - Fog Behavior", "02 - Allowed Biomes", "Meadows,BlackForest,Plains",
            "Comma-separated list of biomes where fog can appear (if not global). Controls vanilla fog and environment fog only");
        // The default clip name matches the sfx_themistiswatchingyou prefab registered in
        // Item.RegisterItems.
        FogSFX = SyncConfig("03 - Fog Behavior", "03 - Sound Effect", "sfx_themistiswatchingyou",
            "Default/fallback music. Comma-separated list of AudioClip names (or prefabs containing an AudioSource) in the mod's asset bundle. Used when the current biome has no override in '04 - Per-Biome Music'. A random clip is picked each fog night and played as looping ambient music. Example: 'mist_ambient_01, mist_creepy_02'. Leave empty for no music");
        // Empty by default, so every biome uses the FogSFX fallback list until overrides are
        // entered; the 'Biome: clips; ...' format is not checked when binding.
        FogMusicPerBiome = SyncConfig("03 - Fog Behavior", "04 - Per-Biome Music", "",
            "Per-biome music overrides. Format: 'Biome: clip1, clip2; Biome: clip3'. Biome names match Valheim's Heightmap.Biome enum (Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean). Example: 'Meadows: mist_meadows_01, mist_meadows_02; Swamp: swamp_drone; Mistlands: mist_heavy'. Biomes not listed here fall back to '03 - Sound Effect'");

        VanillaFogEnabled = SyncConfig("04 - Vanilla Fog", "01 - Enabled", true,
            "Enable vanilla RenderSettings fog overlay");
        // No range is attached to density, so any float written in the file is taken as is.
        FogDensity = SyncConfig("04 - Vanilla Fog", "02 - Density", 0.01f,
            "Vanilla fog density (0.01 = light, 0.1 = very thick)");
        // The default stores four channels: RGB 0, 0.773 and 1, plus alpha 0.886.
        FogColor = SyncConfig("04 - Vanilla Fog", "03 - Color",
            new Color(0.0f, 0.773f, 1.0f, 0.886f),
            "Vanilla fog color (RGB values 0-1)");

        FogEnvironmentEnabled = SyncConfig("05 - Environment Fog", "01 - Enabled", true,
            "Use Valheim's native environment system for fog effects");
        FogEnvironmentName = SyncConfig("05 - Environment Fog", "02 - Environment Name", "Fader",
            "Valheim environment to use (e.g. 'Misty', 'Mist', 'ThunderStorm', 'SnowStorm'). Re-applies when player changes zones.");

        SpawnCreatures = SyncConfig("06 - Fog Creatures", "01 - Spawn Enabled", true,
            "Enable spawning creatures during fog events");
        CreatureBiomes = SyncConfig("06 - Fog Creatures", "02 - Allowed Biomes", "Meadows,BlackForest",
            "Comma-separated list of biomes where fog creatures can spawn. Independent from FogBiomes");
        // Empty by default, so the list holds no prefab names until one is entered.
        CreatureList = SyncConfig("06 - Fog Creatures", "03 - Creature List", "",
            "Comma-separated list of creature prefab names to spawn during fog");
        CreatureCountMin = SyncConfig("06 - Fog Creatures", "04 - Count Min", 1,
            "Minimum number of fog creatures to spawn");
        CreatureCountMax = SyncConfig("06 - Fog Creatures", "05 - Count Max", 2,
            "Maximum number of fog creatures to spawn");
        // Radius is a plain float in metres with no bound attached.
        SpawnRadius = SyncConfig("06 - Fog Creatures", "06 - Spawn Radius", 50f,
            "Radius around player to spawn fog creatures (in meters)");

        // The despawn settings are bound under their own '07 - Fog Creatures' section, so in the
        // file they sit apart from the '06' creature settings.
        DespawnOnFogEnd = SyncConfig("07 - Fog Creatures", "01 - Despawn On End", true,
            "If true, fog-spawned creatures despawn when fog ends (at morning)");
        DespawnVFX = SyncConfig("07 - Fog Creatures", "02 - Despawn VFX", "vfx_ghost_death",
            "VFX prefab to play when creatures despawn (applies to both fog creatures and mod creatures). Leave empty for no effect");
    }
}
