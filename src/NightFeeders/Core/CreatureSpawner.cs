/*
 * Spawns a random batch of configured creature prefabs around the local player on event nights,
 * but only while the player stands in a listed biome. Every creature kept goes into one static
 * list, so DespawnCreatures reaches only what SpawnCreatures recorded. Entries that Unity has
 * already destroyed are pruned from that list before each new batch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NightFeeders.Core { public static class CreatureSpawner
{
    private static readonly List<GameObject> _spawnedCreatures = new List<GameObject>();
    /// <summary>
    /// Compares the biome's enum name with each trimmed, comma-separated entry, ignoring case, so "
    /// blackforest" matches BlackForest.
    /// </summary>
    private static bool IsInAllowedCreatureBiome(){
if (Player.m_localPlayer == null) return false;
Heightmap.Biome currentBiome = Player.m_localPlayer.GetCurrentBiome();
string[] allowedBiomes = NightFeeders.Registration.Config.CreatureBiomes.Value.Split(',');

foreach (string entry in allowedBiomes){
    if (currentBiome.ToString().Equals(entry.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
}

return false;
}


public static void SpawnCreatures(){
if (!NightFeederSchedule.IsEventNight()) return;
if (Player.m_localPlayer == null) return;
if (ZNetScene.instance == null) return;

if (!IsInAllowedCreatureBiome()) return;

CleanupDestroyedCreatures();

string[] prefabNames = NightFeeders.Registration.Config.CreatureList.Value.Split(',');
// The int overload of Random.Range excludes its upper bound. With min 2 and max 5 the count is 2,
// 3 or 4, and equal bounds give that value.
int count = UnityEngine.Random.Range(NightFeeders.Registration.Config.CreatureCountMin.Value, NightFeeders.Registration.Config.CreatureCountMax.Value);
float radius = NightFeeders.Registration.Config.SpawnRadius.Value;

Vector3 playerPos = Player.m_localPlayer.transform.position;

for (int i = 0; i < count; i++){
    // Each creature draws its own prefab, so one batch can mix kinds. Names not found in the scene
    // are skipped and lower the count.
    string prefabName = prefabNames[UnityEngine.Random.Range(0, prefabNames.Length)].Trim();
    GameObject prefab = ZNetScene.instance.GetPrefab(prefabName);
    if (prefab == null){
        continue;
    }

    Vector3 spawnPos = FindSpawnPosition(playerPos, radius);
    // Vector3.zero is the failure result of FindSpawnPosition, so a slot whose ten tries all
    // missed a floor is dropped.
    if (spawnPos == Vector3.zero) continue;

    GameObject creature = UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);

    if (creature != null){
        ZNetView nv = creature.GetComponent<ZNetView>();
        if (nv != null && nv.IsValid()){
            _spawnedCreatures.Add(creature);
        } else {
            UnityEngine.Object.Destroy(creature);
        }
    }
          }
}

public static void DespawnCreatures(){
foreach (GameObject creature in _spawnedCreatures){
    if (creature != null){
        ZNetView nv = creature.GetComponent<ZNetView>();
        if (nv != null && nv.IsValid()){
            ZNetScene.instance.Destroy(creature);
        } else {
            UnityEngine.Object.Destroy(creature);
        }
    }
}
_spawnedCreatures.Clear();
}
    private static void CleanupDestroyedCreatures()
    {
        // Unity's overloaded null check is also true for destroyed objects, so this drops
        // creatures that were removed elsewhere.
        _spawnedCreatures.RemoveAll(c => c == null);
    }

    private static Vector3 FindSpawnPosition(Vector3 center, float radius)
    {
        // Picks a uniform point in a horizontal disc of the given radius and lifts it half a unit
        // above the floor found there.
        for (int attempt = 0; attempt < 10; attempt++)
        {
            Vector2 randomOffset = UnityEngine.Random.insideUnitCircle * radius;
            Vector3 candidate = center + new Vector3(randomOffset.x, 0f, randomOffset.y);

            if (ZoneSystem.instance.FindFloor(candidate, out float groundY))
            {
                candidate.y = groundY + 0.5f;
                return candidate;
            }
        }

        return Vector3.zero;
    }
} }
