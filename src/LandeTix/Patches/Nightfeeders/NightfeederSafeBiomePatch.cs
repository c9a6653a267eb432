/*
 * Keeps the listed undead creatures from chasing a player who stands in the Mountain, Mistlands,
 * Ash Lands or Ocean biome. A Harmony postfix runs after every MonsterAI.UpdateAI call and checks
 * three things in turn: the creature's object name, whether its current target is a player, and
 * the biome at that player's position. If all three match, it clears both private target fields by
 * reflection and stands the AI down, so the next update starts with no target.
 */
using System;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace LandeTix.Patches.Nightfeeders;

[HarmonyPatch(typeof(MonsterAI), nameof(MonsterAI.UpdateAI))]
public static class NightfeederSafeBiomePatch
{
    /// <summary>
    /// Matched by substring against the GameObject name, so spawned instances named
    /// "Zombie_Selririo1(Clone)" still count.
    /// </summary>
    private static readonly string[] NightfeederNames =
    {
        "Zombie_Selririo1",
        "Zombie_Selririo2",
        "Zombie_Selririo3",
        "Zombie_Crawler_Selririo",
        "Zombie_Brute_Selririo",
        "Zombie_Bat_Selririo",
        "Zombie_Croc_Selririo",
        "ZombieTrollBerserker_Selririo",
        "Zombie_Goblin_Selririo1",
        "Zombie_Goblin_Selririo2",
        "Zombie_Squito_Selririo"
    };

    /// <summary>
    /// Private MonsterAI fields; read and cleared by reflection because the class does not expose
    /// them.
    /// </summary>
    private static readonly FieldInfo TargetCreatureField =
        AccessTools.Field(typeof(MonsterAI), "m_targetCreature");

    private static readonly FieldInfo TargetStaticField =
        AccessTools.Field(typeof(MonsterAI), "m_targetStatic");

    private static void Postfix(MonsterAI __instance)
    {
        if (__instance == null)
            return;

        var nightfeeder = __instance.GetComponent<Character>();
        if (nightfeeder == null)
            return;

        if (!IsNightfeeder(nightfeeder.gameObject.name))
            return;

        var targetCreature = TargetCreatureField.GetValue(__instance) as Character;
        if (targetCreature == null || !targetCreature.IsPlayer())
            return;

        // The biome is taken at the player's position, not the creature's, so a creature in a
        // plain biome still gives up on a player standing inside a protected one.
        if (!IsProtectedBiome(targetCreature.transform.position))
            return;

        ClearTarget(__instance);
    }

    private static bool IsNightfeeder(string objectName)
    {
        foreach (var nightfeederName in NightfeederNames)
        {
            if (objectName.Contains(nightfeederName))
                return true;
        }

        return false;
    }

    private static bool IsProtectedBiome(Vector3 position)
    {
        // With no world generator no biome can be read, so the target is kept.
        if (WorldGenerator.instance == null)
            return false;

        var biome = WorldGenerator.instance.GetBiome(position);
        return biome == Heightmap.Biome.Mountain
               || biome == Heightmap.Biome.Mistlands
               || biome == Heightmap.Biome.AshLands
               || biome == Heightmap.Biome.Ocean;
    }

    private static void ClearTarget(MonsterAI ai)
    {
        // Both the creature target and the static target are nulled, so the AI is left with no
        // target of either kind.
        TargetCreatureField.SetValue(ai, null);
        TargetStaticField.SetValue(ai, null);
        ai.SetAlerted(false);
        ai.StopMoving();
    }
}
