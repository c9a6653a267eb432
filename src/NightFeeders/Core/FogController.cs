/*
 * Starts and ends the fog event from a postfix on EnvMan.FixedUpdate and exposes the result as
 * IsFogActive, which the environment controller, the event banner and the SetEnv postfix all read.
 * Fog starts on an event night when it is global or the player is in a listed biome. It ends when
 * the night stops qualifying or the player leaves those biomes. Creatures spawn once per start, so
 * leaving and re-entering a biome restarts the fog and spawns again.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace NightFeeders.Core { public static class FogController
{

    public static bool IsFogActive { get; private set; }

    private static bool IsInAllowedBiome(){
if (Player.m_localPlayer == null) return false;
Heightmap.Biome currentBiome = Player.m_localPlayer.GetCurrentBiome();
string[] allowedBiomes = NightFeeders.Registration.Config.FogBiomes.Value.Split(',');

foreach (string entry in allowedBiomes){
    if (currentBiome.ToString().Equals(entry.Trim(), StringComparison.OrdinalIgnoreCase)){
        return true;
    }
}

return false;
}


    private static void StartFog(EnvMan envMan){
IsFogActive = true;
if (NightFeeders.Registration.Config.SpawnCreatures.Value){
    CreatureSpawner.SpawnCreatures();
}
FogEnvironmentController.OnFogStart();
}

private static void EndFog(EnvMan envMan){
IsFogActive = false;
// Clears any forced environment even when the fog environment option is off.
envMan.SetForceEnvironment("");
FogEnvironmentController.OnFogEnd();
if (NightFeeders.Registration.Config.DespawnOnFogEnd.Value) CreatureSpawner.DespawnCreatures();
}

[HarmonyPatch(typeof(EnvMan), "FixedUpdate")]
    private static class Selririo_EnvManFixedUpdate
    {
        private static void Postfix(EnvMan __instance)
        {
            if (Player.m_localPlayer == null) return;

            if (ZoneSystem.instance == null) return;

            bool isEventNight = NightFeederSchedule.IsEventNight();

            if (isEventNight && !IsFogActive)
            {
                if (!NightFeeders.Registration.Config.FogGlobal.Value && !IsInAllowedBiome()) return;

                StartFog(__instance);
            }
            else if (IsFogActive && (!isEventNight || (!NightFeeders.Registration.Config.FogGlobal.Value && !IsInAllowedBiome())))
            {
                EndFog(__instance);
            }


            // Runs on every tick the fog holds, including the tick on which it started.
            if (IsFogActive)
            {
                FogEnvironmentController.Update();
            }
        }
    }

    [HarmonyPatch(typeof(EnvMan), "SetEnv")]
    private static class Selririo_EnvManSetEnv
    {
        private static void Postfix()
        {
            if (!IsFogActive)
                return;

            if (!NightFeeders.Registration.Config.VanillaFogEnabled.Value)
                return;

            Color fogColor = NightFeeders.Registration.Config.FogColor.Value;
            float fogDensity = NightFeeders.Registration.Config.FogDensity.Value;

            // Runs after each SetEnv, so the game's own fog settings are replaced every time an
            // environment is applied during the event.
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Exponential;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogColor = fogColor;
        }
    }
} }
