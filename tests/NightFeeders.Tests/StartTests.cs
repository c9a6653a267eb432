/*
 * Checks that loading the host starts the plugin. The config file must hold every numbered setting
 * and section, Harmony must add a postfix to EnvMan.FixedUpdate and a finalizer to
 * SpawnSystem.UpdateSpawning, one event indicator must sit under the plugin object, and the banner
 * must be logged. A second test checks that a value stored in the config file overrides the
 * setting's default.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using NightFeeders.Core;
using NightFeeders.Registration;
using Xunit;

namespace NightFeeders.Tests;

public class StartTests
{
    [Fact]
    public void LoaderStartsThePluginWithEverySettingPatchAndTheBanner()
    {
        Host.Load();
        string cfg = File.ReadAllText(Path.Combine(Paths.ConfigPath, "Selririo.NightFeeders.cfg"));
        // Counts lines that start with a two-digit prefix, a dash and a key followed by " = ",
        // which means 21 settings must be written.
        Assert.Equal(21, Regex.Matches(cfg, @"^\d\d - [^=\n]+ = ", RegexOptions.Multiline).Count);
        foreach (string section in new[] { "02 - First Login Reward", "03 - Fog Behavior", "04 - Vanilla Fog", "05 - Environment Fog", "06 - Fog Creatures", "07 - Fog Creatures" })
            Assert.Contains($"[{section}]", cfg);
        // Matches the exact block written for one entry: its description, its type line, and the
        // key with its default value.
        Assert.Contains("## Radius around player to spawn fog creatures (in meters)\n# Setting type: Single\n06 - Spawn Radius = 50", cfg);
        Assert.NotEmpty(Harmony.GetPatchInfo(AccessTools.Method(typeof(EnvMan), "FixedUpdate")).Postfixes);
        Assert.NotEmpty(Harmony.GetPatchInfo(AccessTools.Method(typeof(SpawnSystem), "UpdateSpawning")).Finalizers);
        Assert.Single(NightFeedersPlugin.context.GetComponentsInChildren<NightFeederEventIndicator>());
        Assert.Contains("NightFeeders 1.0.0 loaded.", Host.Log);
    }

    [Fact]
    public void ValueSavedInTheConfigFileWinsOverTheDefaultAtStart()
    {
        // The interval read at start is 3, but the default is 5. This shows the stored file value
        // was used.
        Assert.Equal(3, Host.IntervalReadAtStart);
        Assert.Equal(5, (int)Config.EventIntervalDays.DefaultValue);
    }
}
