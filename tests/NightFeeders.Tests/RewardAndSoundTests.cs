/*
 * Tests the first-login reward, fog music and the sound and log handling. The reward is tied to a
 * record file per player id: the seed arrives two seconds after spawning, a record on file or id 0
 * gets nothing, a full inventory gets the seed dropped nearby, and a bad prefab name writes no
 * record, so the next spawn tries again. Fog music is chosen from a default and a per-biome
 * config, plug-in sounds are routed to the mixer group found on a game prefab, and chosen Unity
 * warnings are kept out of the log.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using NightFeeders.Patches;
using NightFeeders.Registration;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

namespace NightFeeders.Tests;

public class RewardAndSoundTests
{
    /// <summary>
    /// A file at this path means the player was already rewarded. Host.Root is new on each run, so
    /// records only persist between tests in one run, which is why each test uses its own id.
    /// </summary>
    private static string Record(long id) => Path.Combine(Paths.ConfigPath, "TheMistFeeds", "Players", id + ".txt");

    private static string[] Inventory(Player player) =>
        player.GetInventory().m_inventory.Select(i => Localization.instance.Localize(i.m_shared.m_name)).ToArray();

    [Fact]
    public void NewPlayerGetsTheSeedTwoSecondsAfterSpawningAndOnlyOnce()
    {
        // After 1.5 s nothing has arrived and after 2.1 s the seed has, so the reward waits about
        // two seconds after spawning.
        Player player = Host.Load(id: 1001L);
        EngineLoop.Run(1.5f);
        Assert.Empty(Inventory(player));
        EngineLoop.Run(0.6f);
        Assert.Equal(new[] { "Odin's Oak Seed" }, Inventory(player));
        Assert.Equal("Welcome! You received: Odin's Oak Seed", MessageHud.instance.m_messages.Single());
        Assert.StartsWith("Steam ID: 1001\n", File.ReadAllText(Record(1001L)));
        // Loading the same id again finds the record written above, so no second seed arrives.
        player = Host.Load(id: 1001L);
        EngineLoop.Run(2.5f);
        Assert.Empty(Inventory(player));
    }

    [Fact]
    public void NoRewardForARecordOnFileOrForIdZero()
    {
        // A record written by hand is enough to stop the reward.
        File.WriteAllText(Record(2002L), "Steam ID: 2002\n");
        Player player = Host.Load(id: 2002L);
        EngineLoop.Run(2.5f);
        Assert.Empty(Inventory(player));
        // Id 0 gets neither an item nor a message.
        player = Host.Load(id: 0L);
        EngineLoop.Run(2.5f);
        Assert.Empty(Inventory(player));
        Assert.Empty(MessageHud.instance.m_messages);
    }

    [Fact]
    public void FullInventoryGetsTheSeedDroppedInFront()
    {
        Player player = Host.Load(id: 3003L);
        ItemDrop.ItemData scrap = ObjectDB.instance.GetItemPrefab("BlackMetalScrap").GetComponent<ItemDrop>().m_itemData;
        // AddItem returns false once no slot is left, which ends the loop with the inventory full.
        while (player.GetInventory().AddItem(scrap.Clone())) { }
        EngineLoop.Run(2.5f);
        ItemDrop drop = Object.FindObjectsOfType<ItemDrop>().Single();
        Assert.Equal("$item_odinoak_seed", drop.m_itemData.m_shared.m_name);
        // The player stands at (500, 0, 0), so the seed lands one metre up and one metre along z.
        Assert.Equal(new Vector3(500f, 1f, 1f), drop.transform.position);
        Assert.Equal("Welcome! Your reward was dropped nearby: Odin's Oak Seed", MessageHud.instance.m_messages.Single());
        Assert.True(File.Exists(Record(3003L)));
    }

    [Fact]
    public void UnknownRewardPrefabWarnsAndIsRetriedAtTheNextSpawn()
    {
        // The warning is logged and no record is written, so the next spawn with the default
        // prefab still pays out.
        Player player = Host.Load(id: 4004L, settings: () => Config.FirstLoginRewardPrefab.Value = "NoSuchSeed");
        EngineLoop.Run(2.5f);
        Assert.Contains("First Login Reward: Prefab 'NoSuchSeed' not found.", Host.Log);
        Assert.False(File.Exists(Record(4004L)));
        player = Host.Load(id: 4004L);
        EngineLoop.Run(2.5f);
        Assert.Equal(new[] { "Odin's Oak Seed" }, Inventory(player));
    }

    [Fact]
    public void FogPlaysTheDefaultTrackFromTheBundle()
    {
        // x 1500 is BlackForest. MusicMan finds the track by the name EnvMan sets, so the plug-in
        // must have registered "themistfeeds_night_default" with the bundle clip.
        Host.Load(x: 1500f);
        Host.Night(5, 0.5f);
        Assert.Equal("themistfeeds_night_default", EnvMan.instance.m_ambientMusic);
        Assert.Equal("sfx_themistiswatchingyou", MusicMan.m_instance.m_musicSource.clip.name);
        // At morning EnvMan's own "day" name returns.
        Host.Morning(5, 0.5f);
        Assert.Equal("day", EnvMan.instance.m_ambientMusic);
    }

    [Fact]
    public void PerBiomeTrackWinsAndBadEntriesWarn()
    {
        // Entries are "Biome: clip" separated by semicolons. Nowhere is an unknown biome, "Swamp:"
        // has no clip, and Plains names a missing clip and is left with none, so only Meadows
        // stays.
        Host.Load(settings: () => Config.FogMusicPerBiome.Value = "Meadows: sfx_idle_zt; Nowhere: x; Swamp:; Plains: nosuchclip");
        string log = Host.Log;
        Assert.Contains("Unknown biome 'Nowhere' in per-biome music config.", log);
        Assert.Contains("Invalid per-biome music entry 'Swamp:'.", log);
        Assert.Contains("Could not load AudioClip 'nosuchclip' from bundle 'themistfeeds'. Skipped.", log);
        Assert.Contains("No valid clips loaded for biome 'Plains'. Skipped.", log);
        Host.Night(5, 0.5f);
        // The player is in Meadows, so the per-biome track replaces the default.
        Assert.Equal("themistfeeds_night_meadows", EnvMan.instance.m_ambientMusic);
        Assert.Equal("sfx_idle_zt", MusicMan.m_instance.m_musicSource.clip.name);
    }

    [Fact]
    public void PluginSoundsAndTheirInstancesPlayThroughTheEffectsGroup()
    {
        Player player = Host.Load();
        // The game's knife-swing sound gives the reference effects group. The plug-in's scream
        // must share it, while the tyrant roar is left without a group.
        AudioMixerGroup sfx = ZNetScene.instance.GetPrefab("sfx_knife_swing").GetComponent<AudioSource>().outputAudioMixerGroup;
        AudioSource scream = ZNetScene.instance.GetPrefab("sfx_zomTscream_Selririo").GetComponent<AudioSource>();
        Assert.Same(sfx, scream.outputAudioMixerGroup);
        Assert.Null(ZNetScene.instance.GetPrefab("sfx_Roar_Tyrant_Selririo").GetComponent<AudioSource>().outputAudioMixerGroup);
        // The prefab's group is cleared before instantiating, so the instance only gets the group
        // if routing runs again on instantiation.
        scream.outputAudioMixerGroup = null;
        GameObject instance = Object.Instantiate(scream.gameObject, player.transform.position, Quaternion.identity);
        Assert.Same(sfx, instance.GetComponent<AudioSource>().outputAudioMixerGroup);
    }

    [Fact]
    public void NothingIsRoutedWhileTheProbeHasNoGroup()
    {
        Host.Load();
        // Reflection clears the cached private group and the knife-swing prefab's group as well,
        // so routing has no group to hand out and the howl stays null.
        typeof(NightFeedersAudioRouter).GetField("_effectsMixer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ZNetScene.instance.GetPrefab("sfx_knife_swing").GetComponent<AudioSource>().outputAudioMixerGroup = null;
        AudioSource howl = ZNetScene.instance.GetPrefab("sfx_nfbat_howl_Selririo").GetComponent<AudioSource>();
        howl.outputAudioMixerGroup = null;
        NightFeedersAudioRouter.RouteRegisteredPrefabs();
        Assert.Null(howl.outputAudioMixerGroup);
    }

    [Fact]
    public void NoisyUnityMessagesNeverReachTheLog()
    {
        Host.Load();
        // Each of these warnings must be kept out of the log.
        string[] noisy =
        {
            "Failed to find expected binary shader data for Foliage",
            "Attempting to set time on an audio source that has a resource assigned that is not a clip is ignored",
            "RuntimeNavMeshBuilder: Source mesh Rock is skipped because it does not allow read access",
            "Renderer 'Tree' is registered with more than one LODGroup"
        };
        // These warnings start like the filtered ones but must still reach the log, so the filter
        // has to match more than those openings.
        string[] kept = { "RuntimeNavMeshBuilder: Source mesh Bush was read", "Renderer 'Bush' has one LODGroup" };
        foreach (string message in noisy.Concat(kept)) Debug.LogWarning(message);
        string log = Host.Log;
        Assert.All(noisy, m => Assert.DoesNotContain(m, log));
        Assert.All(kept, m => Assert.Contains("Unity Log] " + m, log));
    }
}
