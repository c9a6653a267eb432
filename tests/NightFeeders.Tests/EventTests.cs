/*
 * Drives ZNet's clock with Host.Night and Host.Morning, then runs engine frames to test the event
 * schedule and the fog that follows it. A day lasts 1800 s and night is a day fraction below 0.25
 * or at least 0.75. So day*1800 + 1 is just after midnight of that day, + 900 is noon, and + 451
 * (fraction 0.2506) is the first moment of morning. Settings return to their defaults on each
 * Load, and the default interval is 5 days.
 */
using NightFeeders.Core;
using NightFeeders.Registration;
using UnityEngine;
using Xunit;

namespace NightFeeders.Tests;

public class EventTests
{
    [Fact]
    public void EventNightIsTheNightOfEveryIntervalDayAndIsLogged()
    {
        Host.Load();
        // 35 * 1800 + 1 is day 35 at fraction 1/1800, which is night, and 35 is a multiple of 5,
        // so this is an event night.
        ZNet.instance.SetNetTime(35 * 1800.0 + 1.0);
        Assert.True(NightFeederSchedule.IsEventNight());
        Assert.Contains("NightFeeder schedule: world day 35, interval 5, invasion night: True.", Host.Log);
        // Day 36 is not a multiple of 5.
        ZNet.instance.SetNetTime(36 * 1800.0 + 1.0);
        Assert.False(NightFeederSchedule.IsEventNight());
        Assert.Contains("world day 36, interval 5, invasion night: False.", Host.Log);
    }

    [Fact]
    public void NoEventByDayOnDayZeroOrWithTheEventOff()
    {
        Host.Load();
        // Fraction 900/1800 = 0.5 is day, so day 5 has no event before dark.
        ZNet.instance.SetNetTime(5 * 1800.0 + 900.0);
        Assert.False(NightFeederSchedule.IsEventNight());
        // Time 1 s is night on day 0, which never counts as an event night.
        ZNet.instance.SetNetTime(1.0);
        Assert.False(NightFeederSchedule.IsEventNight());
        ZNet.instance.SetNetTime(5 * 1800.0 + 1.0);
        // Turning the event off mid-run must take effect on the next check, and the log must end
        // with the disabled notice.
        Config.EventEnabled.Value = false;
        Assert.False(NightFeederSchedule.IsEventNight());
        Assert.EndsWith("NightFeeder scheduled events DISABLED.", Host.Log.TrimEnd());
    }

    [Fact]
    public void IntervalBelowOneMeansEveryNight()
    {
        // Interval 0 is treated as 1, so day 7, which no interval above 1 would pick, still has an
        // event.
        Host.Load(settings: () => Config.EventIntervalDays.Value = 0);
        ZNet.instance.SetNetTime(7 * 1800.0 + 1.0);
        Assert.True(NightFeederSchedule.IsEventNight());
    }

    [Fact]
    public void EventNightInAnAllowedBiomeBringsFogUntilMorning()
    {
        Host.Load();
        // One second into night 5 at x 500 (Meadows) the fog starts. The plug-in's Exponential
        // mode and 0.01 density must hold at the end of the frame, even though EnvMan.SetEnv
        // writes ExponentialSquared on each fixed step.
        Host.Night(5, 1f);
        Assert.True(FogController.IsFogActive);
        Assert.Equal("Fader", EnvMan.instance.m_forceEnv);
        Assert.Equal(FogMode.Exponential, RenderSettings.fogMode);
        Assert.Equal(0.01f, RenderSettings.fogDensity);
        Assert.Equal(Config.FogColor.Value, RenderSettings.fogColor);
        // At 451 s the fraction passes 0.25, so it is morning: the forced name is cleared and
        // EnvMan's own ExponentialSquared fog returns.
        Host.Morning(5, 1f);
        Assert.False(FogController.IsFogActive);
        Assert.Equal("", EnvMan.instance.m_forceEnv);
        Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
    }

    [Fact]
    public void FogKeepsToItsBiomesUnlessGlobal()
    {
        // x 2500 is band 2, the Swamp, which is outside the default fog biomes unless FogGlobal is
        // on. Day 4 is no event night.
        Host.Load(x: 2500f);
        Host.Night(5, 0.5f);
        Assert.False(FogController.IsFogActive);
        Host.Load(x: 2500f, settings: () => Config.FogGlobal.Value = true);
        Host.Night(5, 0.5f);
        Assert.True(FogController.IsFogActive);
        Host.Load();
        Host.Night(4, 0.5f);
        Assert.False(FogController.IsFogActive);
    }

    [Fact]
    public void FogEndsWhenThePlayerLeavesTheAllowedBiomes()
    {
        Player player = Host.Load();
        Host.Night(5, 0.5f);
        // Moving into the Swamp mid-event ends the fog within one frame and clears the forced
        // environment.
        player.transform.position = new Vector3(2500f, 0f, 0f);
        EngineLoop.RunFrame();
        Assert.False(FogController.IsFogActive);
        Assert.Equal("", EnvMan.instance.m_forceEnv);
    }

    [Fact]
    public void EnvironmentIsForcedAgainInANewZoneOnly()
    {
        Player player = Host.Load();
        Host.Night(5, 0.5f);
        // A forced environment set by others survives 2.5 s, so the plug-in does not force it
        // again on every frame. x 600 is still Meadows, so only the change of place brings "Fader"
        // back.
        EnvMan.instance.SetForceEnvironment("Clear");
        EngineLoop.Run(2.5f);
        Assert.Equal("Clear", EnvMan.instance.m_forceEnv);
        player.transform.position = new Vector3(600f, 0f, 0f);
        EngineLoop.Run(2.5f);
        Assert.Equal("Fader", EnvMan.instance.m_forceEnv);
    }

    [Fact]
    public void BlankEnvironmentNameForcesNothing()
    {
        // A name of only spaces counts as blank: the fog runs but no environment is forced.
        Host.Load(settings: () => Config.FogEnvironmentName.Value = "  ");
        Host.Night(5, 0.5f);
        Assert.True(FogController.IsFogActive);
        Assert.Equal("", EnvMan.instance.m_forceEnv);
    }

    [Fact]
    public void BannerShowsWhileFogIsActive()
    {
        Host.Load();
        // The three labels are drawn while the fog is active, and none are drawn on day 4.
        Host.Night(5, 0.1f);
        Assert.Equal(new[] { "!", "NIGHTFEEDERS", "THE MIST HAS ARRIVED" }, GUI.drawnLabels);
        Host.Night(4, 0.1f);
        Assert.Empty(GUI.drawnLabels);
    }

    [Fact]
    public void FogStartSpawnsTheListedCreaturesNearThePlayerAndFogEndRemovesThem()
    {
        // The count range is set to 2 to 3, but the test expects exactly two, placed within 50.5 m
        // of the player.
        Player player = Host.Load(settings: () =>
        {
            Config.CreatureList.Value = "Zombie_Dancer_Selririo";
            Config.CreatureCountMin.Value = 2;
            Config.CreatureCountMax.Value = 3;
        });
        Host.Night(5, 0.1f);
        GameObject[] dancers = Host.Alive("Zombie_Dancer_Selririo");
        Assert.Equal(2, dancers.Length);
        Assert.All(dancers, d => Assert.InRange(Vector3.Distance(d.transform.position, player.transform.position), 0f, 50.5f));
        player.transform.position = new Vector3(2500f, 0f, 0f);
        EngineLoop.RunFrame();
        // A destroyed Unity object compares equal to null, so each dancer must be gone once the
        // fog ends.
        Assert.All(dancers, d => Assert.True(d == null));
    }

    [Fact]
    public void FogCreaturesSkipUnknownNamesAndDisallowedBiomesAndMayStay()
    {
        // An unknown name spawns nothing and does not stop the fog.
        Host.Load(settings: () => Config.CreatureList.Value = "NoSuchCreature");
        Host.Night(5, 0.1f);
        Assert.True(FogController.IsFogActive);
        Assert.Empty(Host.Alive("NoSuchCreature"));
        // The player is in Meadows while creatures may only come in BlackForest, so none spawn.
        Host.Load(settings: () => { Config.CreatureList.Value = "Zombie_Dancer_Selririo"; Config.CreatureBiomes.Value = "BlackForest"; });
        Host.Night(5, 0.1f);
        Assert.Empty(Host.Alive("Zombie_Dancer_Selririo"));
        // With despawning off, the dancer outlives the end of the fog.
        Player player = Host.Load(settings: () => { Config.CreatureList.Value = "Zombie_Dancer_Selririo"; Config.DespawnOnFogEnd.Value = false; });
        Host.Night(5, 0.1f);
        player.transform.position = new Vector3(2500f, 0f, 0f);
        EngineLoop.RunFrame();
        Assert.Single(Host.Alive("Zombie_Dancer_Selririo"));
    }
}
