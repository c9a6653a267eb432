/*
 * Moves the audio of a fixed set of effect prefabs onto the mixer group used by the game's
 * knife-swing sound, so they follow that group's mixing. The group is found once and cached.
 * Routing is applied to the listed prefabs when ZNetScene wakes, and to each network object whose
 * name matches when its ZNetView wakes. Until the scene and its probe prefab exist, Initialize
 * returns false and routing does nothing.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Audio;

namespace NightFeeders.Patches
{
    public static class NightFeedersAudioRouter
    {
        /// <summary>
        /// Names are compared ignoring case. Names absent from the scene are skipped when routing
        /// prefabs.
        /// </summary>
        private static readonly HashSet<string> RoutedEffects = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
        {
            "sfx_dragon_flap",
            "fx_PETDmoder_Selririo",
            "fx_lox_footstep_run",
            "sfx_troll_footstep",
            "sfx_flap_d_Selririo",
            "fx_footstep_snow_jog",
            "fx_footstep_jog",
            "sfx_zomTscream_Selririo",
            "sfx_zomattackscream_Selririo",
            "sfx_nfbat_howl_Selririo",
            "sfx_nf_idlebat_howl_Selririo2",
            "sfx_fenring_claw_hit",
            "sfx_build_hammer_wood",
            "sfx_wood_blocked",
            "sfx_goblin_hit",
            "sfx_goblinbrute_hit",
            "sfx_seeker_brute_groundslam_impact",
            "sfx_seeker_brute_footstep",
            "fx_terrorquito_hit_Selririo",
            "Zombie_Squito_Selririo",
            "sfx_deathsquito_attack",
            "sfx_troll_attack_hit",
            "sfx_troll_rock_destroyed",
            "sfx_troll_attacking",
            "sfx_troll_footstep_water",
            "sfx_fenring_claw_trailstart",
            "sfx_fenring_jump_start",
            "sfx_fenring_jump_trigger",
            "sfx_fenring_claw_start",
            "sfx_fenring_jump_trailstart",
            "sfx_greydwarf_hit",
            "sfx_ghost_death",
            "sfx_arbalest_fire",
            "sfx_arrow_hit",
            "sfx_idle_zt",
            "sfx_flap_NF_Selririo",
            "sfx_alert_sfx_idle_zt",
            "fx_land_water"
        };

        private static AudioMixerGroup _effectsMixer;

        public static bool Initialize()
        {
            // The cached group short-circuits later calls. Until it is found, each call retries
            // the lookup.
            if (_effectsMixer != null) return true;
            if (ZNetScene.instance == null) return false;
            GameObject probe = ZNetScene.instance.GetPrefab("sfx_knife_swing");
            if (probe == null) return false;
            // The true argument includes inactive children, so a disabled source can still supply
            // the group.
            AudioSource source = probe.GetComponentInChildren<AudioSource>(true);
            if (source == null || source.outputAudioMixerGroup == null) return false;
            _effectsMixer = source.outputAudioMixerGroup;
            return true;
        }

        public static void RouteRegisteredPrefabs()
        {
            if (!Initialize() || ZNetScene.instance == null) return;
            foreach (string name in RoutedEffects)
            {
                GameObject prefab = ZNetScene.instance.GetPrefab(name);
                // Editing the prefab means objects instantiated from it afterwards carry the
                // routed group.
                if (prefab != null) RouteSources(prefab);
            }
        }

        public static void Route(GameObject effect)
        {
            // The name is checked before Initialize, so unlisted objects never trigger the probe
            // lookup.
            if (effect == null || !IsRoutedEffect(effect.name) || !Initialize()) return;
            RouteSources(effect);
        }

        private static void RouteSources(GameObject root)
        {
            foreach (AudioSource source in root.GetComponentsInChildren<AudioSource>(true))
            {
                if (source != null && source.outputAudioMixerGroup != _effectsMixer)
                    source.outputAudioMixerGroup = _effectsMixer;
            }
        }

        private static bool IsRoutedEffect(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            // Instances carry their prefab name plus "(Clone)", so "sfx_troll_footstep(Clone)"
            // strips to "sfx_troll_footstep" and matches.
            return RoutedEffects.Contains(name.Replace("(Clone)", "").Trim());
        }
    }

    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    internal static class NightFeedersSceneAudioPatch
    {
        private static void Postfix()
        {
            NightFeedersAudioRouter.RouteRegisteredPrefabs();
        }
    }

    [HarmonyPatch(typeof(ZNetView), "Awake")]
    internal static class NightFeedersNetViewAudioPatch
    {
        private static void Postfix(ZNetView __instance)
        {
            // Runs for every network object that wakes, so effect instances are routed even if
            // their prefab was missed when the scene started.
            if (__instance != null) NightFeedersAudioRouter.Route(__instance.gameObject);
        }
    }
}
