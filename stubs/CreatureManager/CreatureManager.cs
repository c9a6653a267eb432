// Replacement for the CreatureManager library, compiled into the plug-in: creatures from the
// plug-in's asset bundle join ZNetScene with their faction and drops as the game starts, and each
// that can spawn gets its entry in the spawn system.
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace CreatureManager;

public enum SpawnTime { Day, Night, Always }

public struct Range
{
    public float min, max;

    public Range(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

public class Drop
{
    public Range Amount = new(1, 1);
    public float DropChance = 100f;
}

public class DropList
{
    internal readonly Dictionary<string, Drop> drops = new();
    public Drop this[string prefabName] => drops.TryGetValue(prefabName, out Drop drop) ? drop : drops[prefabName] = new Drop();
}

public class Creature
{
    private static readonly List<Creature> creatures = new();
    public readonly GameObject Prefab;
    public readonly DropList Drops = new();
    public Character.Faction? Faction;
    public Heightmap.Biome Biome = Heightmap.Biome.Meadows;
    public Range GroupSize = new(1, 1);
    public float CheckSpawnInterval = 600f;
    public SpawnTime SpecificSpawnTime = SpawnTime.Always;
    public bool AttackImmediately;
    public int Maximum = 1;
    public bool CanSpawn = true;

    public Creature(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = ItemManager.PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
        if (Prefab != null) creatures.Add(this);
    }

    public ItemManager.LocalizeKey Localize()
    {
        Character character = Prefab.GetComponent<Character>();
        character.m_name = "$enemy_" + Prefab.name.ToLowerInvariant();
        return new ItemManager.LocalizeKey(character.m_name);
    }

    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    private static class SetFactionAndDrops
    {
        private static void Postfix(ZNetScene __instance)
        {
            foreach (Creature creature in creatures)
            {
                if (creature.Faction is Character.Faction faction) creature.Prefab.GetComponent<Character>().m_faction = faction;
                if (creature.Drops.drops.Count == 0) continue;
                creature.Prefab.GetComponent<CharacterDrop>().m_drops = creature.Drops.drops.Select(d => new CharacterDrop.Drop
                {
                    m_prefab = __instance.GetPrefab(d.Key),
                    m_amountMin = (int)d.Value.Amount.min,
                    m_amountMax = (int)d.Value.Amount.max,
                    m_chance = d.Value.DropChance / 100f
                }).ToList();
            }
        }
    }

    [HarmonyPatch(typeof(SpawnSystem), nameof(SpawnSystem.Awake))]
    private static class AddSpawnEntries
    {
        private static void Prefix(SpawnSystem __instance)
        {
            SpawnSystemList list = __instance.gameObject.AddComponent<SpawnSystemList>();
            list.m_spawners.AddRange(creatures.Where(c => c.CanSpawn).Select(c => new SpawnSystem.SpawnData
            {
                m_name = c.Prefab.name,
                m_prefab = c.Prefab,
                m_biome = c.Biome,
                m_groupSizeMin = (int)c.GroupSize.min,
                m_groupSizeMax = (int)c.GroupSize.max,
                m_spawnInterval = c.CheckSpawnInterval,
                m_spawnAtNight = c.SpecificSpawnTime != SpawnTime.Day,
                m_spawnAtDay = c.SpecificSpawnTime != SpawnTime.Night,
                m_huntPlayer = c.AttackImmediately,
                m_maxSpawned = c.Maximum
            }));
            __instance.m_spawnLists.Add(list);
        }
    }
}
