/*
 * Tests how creatures whose prefab names contain Selririo burn at sunrise and how their spawning
 * is gated. The helpers spawn a prefab beside the player, find the flames child by name, and
 * gather spawn entries from every SpawnSystemList in the scene. Each test loads the host, then
 * advances time with EngineLoop. It then checks flames, audio, the explosion and log output, the
 * dedicated-server path, the limit on sound loops, event-night spawning, how entries are restored
 * after an exception, and target dropping in protected biomes.
 */
using System;
using System.Linq;
using NightFeeders.Registration;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace NightFeeders.Tests;

public class SunriseTests
{
    /// <summary>
    /// Places the copy along the x axis from the player, 10 m away by default. The eight-loop test
    /// passes the index instead, so its ten creatures sit 0 to 9 m away.
    /// </summary>
    private static GameObject Spawn(string prefab, Player near, float offset = 10f) =>
        Object.Instantiate(ZNetScene.instance.GetPrefab(prefab), near.transform.position + new Vector3(offset, 0f, 0f), Quaternion.identity);

    /// <summary>
    /// Returns null when no child carries the flames name.
    /// </summary>
    private static Transform Flames(GameObject creature) =>
        creature.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.gameObject.name == "NightFeeders_SunriseFlames");

    /// <summary>
    /// Flattens the entries of every list in the scene, keeping those whose prefab name passes the
    /// predicate.
    /// </summary>
    private static SpawnSystem.SpawnData[] Entries(Func<string, bool> which) => Object.FindObjectsOfType<SpawnSystemList>()
        .SelectMany(l => l.m_spawners).Where(d => which(d.m_prefab.name)).ToArray();

    [Fact]
    public void NightFeedersBurnByDayAndExplodeAfterFiveSeconds()
    {
        Player player = Host.Load();
        GameObject zombie = Spawn("Zombie_Selririo1", player), greyling = Spawn("Greyling", player);
        // Runs for just over a second before the flames are inspected.
        EngineLoop.Run(1.1f);
        Transform flames = Flames(zombie);
        Assert.Equal(2, flames.GetComponentsInChildren<ParticleSystem>().Count(p => p.isPlaying));
        AudioSource loop = flames.GetComponent<AudioSource>();
        Assert.True(loop.isPlaying);
        Assert.Equal("fire_loop", loop.clip.name);
        // A Greyling is not a NightFeeder, so it gets no flames.
        Assert.Null(Flames(greyling));
        // This adds 6 more seconds, taking the total past the five-second burn.
        EngineLoop.Run(6f);
        // Unity's overloaded equality treats a destroyed object as null. Assert.Null would not see
        // this, because the C# reference is still set.
        Assert.True(zombie == null);
        Assert.True(greyling != null);
        Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "fx_fireball_staff_explosion(Clone)");
        Assert.Contains("Sunrise burned away 1 NightFeeder(s).", Host.Log);
    }

    [Fact]
    public void DedicatedServerBurnsWithoutFlames()
    {
        Player player = Host.Load();
        // The server is made dedicated after loading, so the burn starts with no visual flames.
        ZNet.instance.m_isDedicated = true;
        GameObject zombie = Spawn("Zombie_Brute_Selririo", player);
        EngineLoop.Run(1.1f);
        Assert.Null(Flames(zombie));
        EngineLoop.Run(6f);
        Assert.True(zombie == null);
    }

    [Fact]
    public void AtMostEightFireLoopsPlay()
    {
        Player player = Host.Load();
        GameObject[] zombies = Enumerable.Range(0, 10).Select(i => Spawn("Zombie_Selririo2", player, i)).ToArray();
        EngineLoop.Run(1.1f);
        Assert.All(zombies, z => Assert.NotNull(Flames(z)));
        // All ten creatures get flames, but only eight of the flame objects carry an AudioSource.
        Assert.Equal(8, zombies.Count(z => Flames(z).GetComponent<AudioSource>() != null));
    }

    [Fact]
    public void NightFeederEntriesSpawnOnlyOnEventNights()
    {
        Host.Load();
        // Day 4 gives no NightFeeders, while Greylings still spawn.
        Host.Night(4, 0.5f);
        Assert.DoesNotContain(Object.FindObjectsOfType<Character>(), c => Utils.GetPrefabName(c.gameObject).Contains("Selririo"));
        Assert.NotEmpty(Host.Alive("Greyling"));
        // After the spawn pass, every entry reads as enabled again.
        Assert.All(Entries(n => true), e => Assert.True(e.m_enabled));
        Host.Night(5, 0.5f);
        Assert.NotEmpty(Host.Alive("Zombie_Selririo1"));
        // Reloads with the event switched off, so day 5 spawns no NightFeeders.
        Host.Load(settings: () => Config.EventEnabled.Value = false);
        Host.Night(5, 0.5f);
        Assert.Empty(Host.Alive("Zombie_Selririo1"));
    }

    [Fact]
    public void EntriesComeBackWhenSpawningThrowsAndAnEntryThatWasOffStaysOff()
    {
        Host.Load();
        ZNet.instance.SetNetTime(4 * 1800.0 + 1.0);
        SpawnSystem spawner = Object.FindObjectsOfType<SpawnSystem>().Single();
        SpawnSystem.SpawnData[] nightFeeders = Entries(n => n.Contains("Selririo"));
        // Turns the first entry off beforehand to test that its prior state is kept.
        nightFeeders[0].m_enabled = false;
        // A list with null spawners makes UpdateSpawning throw partway through the pass.
        SpawnSystemList broken = spawner.gameObject.AddComponent<SpawnSystemList>();
        broken.m_spawners = null;
        spawner.m_spawnLists.Add(broken);
        Assert.ThrowsAny<Exception>(spawner.UpdateSpawning);
        // The finalizer restores each entry's earlier flag, even though spawning failed.
        Assert.False(nightFeeders[0].m_enabled);
        Assert.All(nightFeeders.Skip(1), e => Assert.True(e.m_enabled));
    }

    [Fact]
    public void NightFeedersDropThePlayerInProtectedBiomesOnly()
    {
        // Placing the player at x 3500 puts them in a protected biome.
        Player player = Host.Load(x: 3500f);
        GameObject zombie = Spawn("Zombie_Selririo1", player), greyling = Spawn("Greyling", player);
        EngineLoop.RunFrame();
        // Within one frame the NightFeeder neither targets the player nor stays alerted, while the
        // Greyling keeps the player as its target.
        Assert.Null(zombie.GetComponent<MonsterAI>().m_targetCreature);
        Assert.False(zombie.GetComponent<MonsterAI>().m_alerted);
        Assert.Same(player, greyling.GetComponent<MonsterAI>().m_targetCreature);
        // Outside that biome, the same creature keeps the player as its target.
        player = Host.Load();
        zombie = Spawn("Zombie_Selririo1", player);
        EngineLoop.RunFrame();
        Assert.Same(player, zombie.GetComponent<MonsterAI>().m_targetCreature);
    }
}
