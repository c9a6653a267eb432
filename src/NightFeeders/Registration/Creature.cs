/*
 * Registers eleven creature prefabs from the named asset bundle through the CreatureManager
 * library and keeps each handle in a static property. RegisterAll is the only entry point and
 * forwards to RegisterCreatures. That method builds each creature with an object initializer for
 * faction, biome, group size, spawn check interval, night-only spawning and a cap. It then sets
 * the goblins' English names and drops after construction. All eleven use the Boss faction, and
 * the properties stay null until RegisterAll has run.
 */
using CreatureManager;
using UnityEngine;

namespace NightFeeders.Registration;

public static class Creature
{
    public static CreatureManager.Creature Zombie_Selririo1 { get; private set; }
    public static CreatureManager.Creature Zombie_Selririo2 { get; private set; }
    public static CreatureManager.Creature Zombie_Crawler_Selririo { get; private set; }
    public static CreatureManager.Creature Zombie_Brute_Selririo { get; private set; }
    public static CreatureManager.Creature ZombieTrollBerserker_Selririo { get; private set; }
    public static CreatureManager.Creature Zombie_Bat_Selririo { get; private set; }
    public static CreatureManager.Creature Zombie_Dancer_Selririo { get; private set; }
    public static CreatureManager.Creature ZombieTrollBerserker_Dancer_Selririo { get; private set; }
    public static CreatureManager.Creature Zombie_Goblin_Selririo1 { get; private set; }
    public static CreatureManager.Creature Zombie_Goblin_Selririo2 { get; private set; }
    public static CreatureManager.Creature Zombie_Squito_Selririo { get; private set; }

    /// <summary>
    /// The bundle name is the same one passed to Item and Piece registration, and every creature
    /// here is loaded from that bundle's "assets" folder.
    /// </summary>
    public static void RegisterAll(string bundleName)
    {
        RegisterCreatures(bundleName);
    }

    private static void RegisterCreatures(string bundleName)
    {
        // Group size 2 to 4 with a Maximum of 4 means a single full-size group already reaches the
        // cap; the 600 check interval is five times the 120 used by the brute and troll below.
        Zombie_Selririo1 = new CreatureManager.Creature(bundleName, "Zombie_Selririo1", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Meadows,
            GroupSize = new Range(2f, 4f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 4
        };

        Zombie_Selririo2 = new CreatureManager.Creature(bundleName, "Zombie_Selririo2", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Meadows,
            GroupSize = new Range(3f, 4f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 4
        };

        // The crawler is registered with a group size of 0 to 0 and a Maximum of 0, unlike every
        // other spawning entry, which allows at least one.
        Zombie_Crawler_Selririo = new CreatureManager.Creature(bundleName, "Zombie_Crawler_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Meadows,
            GroupSize = new Range(0f, 0f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 0
        };

        // The brute and the troll berserker share group size 1 and Maximum 2, so they arrive
        // singly with at most two at a time, and both use the shorter 120 check interval.
        Zombie_Brute_Selririo = new CreatureManager.Creature(bundleName, "Zombie_Brute_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Meadows,
            GroupSize = new Range(1f, 1f),
            CheckSpawnInterval = 120,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 2
        };

        ZombieTrollBerserker_Selririo = new CreatureManager.Creature(bundleName, "ZombieTrollBerserker_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.BlackForest,
            GroupSize = new Range(1f, 1f),
            CheckSpawnInterval = 120,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 2
        };

        Zombie_Bat_Selririo = new CreatureManager.Creature(bundleName, "Zombie_Bat_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.BlackForest,
            GroupSize = new Range(1f, 1f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 1
        };

        // The Plains goblins differ only in numbers: variant 1 comes in groups of 2 to 4 capped at
        // 4, and variant 2 in groups of 2 to 3 capped at 3.
        Zombie_Goblin_Selririo1 = new CreatureManager.Creature(bundleName, "Zombie_Goblin_Selririo1", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Plains,
            GroupSize = new Range(2f, 4f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 4
        };
        // Both goblin variants get the same English display name, so in game they read as one
        // creature.
        Zombie_Goblin_Selririo1.Localize().English("Nightfeeder Goblin Crawler");
        // Drops are keyed by item prefab name; each drop gives exactly one item, and the scrap's
        // chance of 50 is ten times the totem's 5 on the same scale.
        Zombie_Goblin_Selririo1.Drops["GoblinTotem"].Amount = new Range(1, 1);
        Zombie_Goblin_Selririo1.Drops["GoblinTotem"].DropChance = 5;
        Zombie_Goblin_Selririo1.Drops["BlackMetalScrap"].Amount = new Range(1, 1);
        Zombie_Goblin_Selririo1.Drops["BlackMetalScrap"].DropChance = 50;

        Zombie_Goblin_Selririo2 = new CreatureManager.Creature(bundleName, "Zombie_Goblin_Selririo2", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Plains,
            GroupSize = new Range(2f, 3f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 3
        };
        Zombie_Goblin_Selririo2.Localize().English("Nightfeeder Goblin Crawler");
        Zombie_Goblin_Selririo2.Drops["GoblinTotem"].Amount = new Range(1, 1);
        Zombie_Goblin_Selririo2.Drops["GoblinTotem"].DropChance = 5;
        Zombie_Goblin_Selririo2.Drops["BlackMetalScrap"].Amount = new Range(1, 1);
        Zombie_Goblin_Selririo2.Drops["BlackMetalScrap"].DropChance = 50;

        Zombie_Squito_Selririo = new CreatureManager.Creature(bundleName, "Zombie_Squito_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            Biome = Heightmap.Biome.Plains,
            GroupSize = new Range(1f, 1f),
            CheckSpawnInterval = 600,
            SpecificSpawnTime = SpawnTime.Night,
            AttackImmediately = true,
            Maximum = 1
        };

        // CanSpawn false turns off natural spawning for the two dancer variants, which is why they
        // set no biome, group size or timing; their prefabs are still loaded and registered.
        Zombie_Dancer_Selririo = new CreatureManager.Creature(bundleName, "Zombie_Dancer_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            CanSpawn = false
        };

        ZombieTrollBerserker_Dancer_Selririo = new CreatureManager.Creature(bundleName, "ZombieTrollBerserker_Dancer_Selririo", "assets")
        {
            Faction = Character.Faction.Boss,
            CanSpawn = false
        };
    }
}
