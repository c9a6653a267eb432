using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using NightFeeders;
using NightFeeders.Registration;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NightFeeders.Tests;

/// <summary>
/// Starts the plug-in once, through the loader as the example does, in a fresh BepInEx folder whose
/// config file already holds one edited value.
/// </summary>
internal static class Host
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "nightfeeders-" + Guid.NewGuid().ToString("N"));
    public static readonly int IntervalReadAtStart;

    static Host()
    {
        Paths.BepInExRootPath = Root;
        Directory.CreateDirectory(Paths.ConfigPath);
        File.WriteAllText(Path.Combine(Paths.ConfigPath, "Selririo.NightFeeders.cfg"), "[03 - Fog Behavior]\n00 - Event Interval Days = 3\n");
        Chainloader.Start(typeof(NightFeedersPlugin).Assembly);
        IntervalReadAtStart = Config.EventIntervalDays.Value;
    }

    public static GameObject[] Alive(string prefab) =>
        Object.FindObjectsOfType<Character>().Select(c => c.gameObject).Where(g => Utils.GetPrefabName(g) == prefab).ToArray();

    public static string Log => File.ReadAllText(Path.Combine(Root, "LogOutput.log"));

    /// <summary>
    /// Every setting back to its default, then the caller's, then a new world with the player at x,
    /// settled by one frame at noon.
    /// </summary>
    public static Player Load(float x = 500f, long id = 0L, Action settings = null, bool admin = true)
    {
        foreach (PropertyInfo property in typeof(Config).GetProperties(BindingFlags.Public | BindingFlags.Static))
            if (property.GetValue(null) is ConfigEntryBase entry) entry.BoxedValue = entry.DefaultValue;
        settings?.Invoke();
        Player player = Game.LoadWorld(new Vector3(x, 0f, 0f), id, admin);
        ZNet.instance.SetNetTime(1800.0 + 900.0);
        EngineLoop.RunFrame();
        return player;
    }

    public static void Night(int day, float seconds)
    {
        ZNet.instance.SetNetTime(day * 1800.0 + 1.0);
        EngineLoop.Run(seconds);
    }

    public static void Morning(int day, float seconds)
    {
        ZNet.instance.SetNetTime(day * 1800.0 + 451.0);
        EngineLoop.Run(seconds);
    }
}
