/*
 * Handles several NightFeeder behaviours through Harmony patches. While it is day and
 * DespawnOnFogEnd is on, an EnvMan.FixedUpdate postfix sweeps the loaded characters once per
 * second. It stamps a burn start into each matching creature's ZDO, shows client-only flames and a
 * fire sound, and has the owner explode and destroy the creature once the burn time has passed.
 * When spawning is not allowed, a SpawnSystem.UpdateSpawning prefix switches off matching spawn
 * entries, and the postfix and finalizer switch exactly those back on. Other patches run a delayed
 * first-login reward check and swap bundled per-biome fog music in for ambient music while fog is
 * active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using NightFeeders.Registration;
using UnityEngine;

namespace NightFeeders.Patches
{
    /// <summary>
    /// The static state lives for the whole process and is shared by every sweep. LocalFlames is
    /// the only record of the flame objects this class creates, so all creation and removal of
    /// flames goes through it.
    /// </summary>
    public static class CreatureManagerDespawn
    {
        // While it is day, every loaded NightFeeder catches fire. Once it has
        // burned for BurnTicks of world time, its owner spawns an explosion
        // and removes it.
        private const float SweepIntervalSeconds = 1f;
        /// <summary>
        /// Compared against differences of ZNet time Ticks. As DateTime ticks of 100 ns, 50,000,000
        /// is 5 seconds.
        /// </summary>
        private const long BurnTicks = 50000000L;
        /// <summary>
        /// Stored in the creature's ZDO, so every peer reads the same start. A value of 0 means the
        /// burn has not started yet.
        /// </summary>
        private const string BurnStartKey = "Selririo.NightFeeders.SunriseBurnStart";
        private const string DeathEffectName = "fx_fireball_staff_explosion";
        private const string FireLoopPrefabName = "sfx_fire_loop";
        private const float FireLoopVolume = 0.38f;
        /// <summary>
        /// Caps how many flame roots may carry an AudioSource at once. Roots past the cap stay
        /// silent until a slot frees.
        /// </summary>
        private const int MaxLocalFireLoops = 8;
        /// <summary>
        /// Reset to 0 whenever it is night or the option is off, so the first daytime frame sweeps
        /// at once.
        /// </summary>
        private static float _nextSweepTime;
        
        // Client-side ground-fire visuals on NightFeeders (keyed by ZDOID).
        private static readonly Dictionary<ZDOID, GameObject> LocalFlames = new Dictionary<ZDOID, GameObject>();
        /// <summary>
        /// Built once on first successful use and then reused by every particle renderer.
        /// </summary>
        private static Material _flameMaterial;
        /// <summary>
        /// Makes the missing-explosion warning appear only once per session.
        /// </summary>
        private static bool _warnedMissingExplosion;
        private static AudioClip _fireLoopClip;
        /// <summary>
        /// Time.time before which a failed clip lookup is not retried.
        /// </summary>
        private static float _nextSoundLookupTime;
        private static bool _warnedMissingFireClip;

        // NightFeeder prefab names. Matched case-insensitively since live
        // prefab names can vary in casing.
        private static readonly HashSet<string> NightFeederNames = new HashSet<string>(
            new[]
            {
                "Zombie_Selririo1", "Zombie_Selririo2", "Zombie_Selririo3",
                "Zombie_Crawler_Selririo",
                "Zombie_Brute_Selririo",
                "Zombie_Bat_Selririo",
                "Zombie_Croc_Selririo",
                "Zombie_Goblin_Selririo1", "Zombie_Goblin_Selririo2",
                "Zombie_Squito_Selririo",
                "ZombieTrollBerserker_Selririo",
                "Zombie_Dancer_Selririo",
                "ZombieTrollBerserker_Dancer_Selririo",
                "Zombie_Tyrant_Selririo",
            },
            System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Runs after every EnvMan.FixedUpdate; the Time.time throttle below keeps the actual work
        /// at one sweep per second.
        /// </summary>
        [HarmonyPatch(typeof(EnvMan), "FixedUpdate")]
        private static class DaytimeBurnPatch
        {
            private static void Postfix()
            {
                if (ZNet.instance == null || ZNetScene.instance == null || EnvMan.instance == null)
                    return;
                // A null config entry counts as off. Any non-burning state removes all local
                // flames, so nothing keeps burning into the night.
                if (NightFeeders.Registration.Config.DespawnOnFogEnd == null || !NightFeeders.Registration.Config.DespawnOnFogEnd.Value || !EnvMan.IsDay())
                {
                    ClearLocalFlames();
                    _nextSweepTime = 0f;
                    return;
                }

                // The next sweep time is set only when a sweep runs. At 10.2 s the next sweep is
                // due at 11.2 s.
                if (Time.time < _nextSweepTime) return;
                _nextSweepTime = Time.time + SweepIntervalSeconds;

                ProcessLoadedNightFeeders();
            }

        }

        /// <summary>
        /// Performs one sweep: finds matching live characters, starts or advances their burn, and
        /// prunes flames of creatures no longer found.
        /// </summary>
        private static void ProcessLoadedNightFeeders()
        {
            long nowTicks = ZNet.instance.GetTime().Ticks;
            // Collects the ZDOIDs found burning in this sweep; flames whose ID is missing
            // afterwards belong to creatures that unloaded or died.
            HashSet<ZDOID> seen = new HashSet<ZDOID>();
            int burned = 0;

            // Scans every loaded Character each sweep. Dead ones and names outside
            // NightFeederNames are skipped.
            foreach (Character c in Object.FindObjectsOfType<Character>())
            {
                if (c == null || c.IsDead() || !NightFeederNames.Contains(Utils.GetPrefabName(c.gameObject)))
                    continue;

                ZNetView nview = c.GetComponent<ZNetView>();
                if (nview == null || !nview.IsValid()) continue;

                ZDO zdo = nview.GetZDO();
                if (zdo == null) continue;

                long start = zdo.GetLong(BurnStartKey, 0L);
                // Only the owner writes the start time. Other peers see 0 until the stamp
                // replicates and skip the creature until then.
                if (start == 0L && nview.IsOwner())
                {
                    start = nowTicks;
                    zdo.Set(BurnStartKey, start);
                }
                if (start == 0L) continue;

                ZDOID id = zdo.m_uid;
                seen.Add(id);
                ShowLocalFlames(c, id);
                // Only the owner destroys. If the start is stamped at tick T, the first sweep at T
                // + 50,000,000 or later removes the creature, so with one-second sweeps this
                // happens within about one extra second.
                if (nview.IsOwner() && nowTicks - start >= BurnTicks)
                {
                    // The explosion is created before the destroy, at the creature's last
                    // position.
                    SpawnExplosion(c.transform.position);
                    RemoveLocalFlames(id);
                    // Removes the creature through its ZNetView; non-owner peers then stop finding
                    // it, and their flames are pruned by the loop below.
                    nview.Destroy();
                    burned++;
                }
            }

            // IDs are gathered first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            List<ZDOID> gone = new List<ZDOID>();
            foreach (KeyValuePair<ZDOID, GameObject> f in LocalFlames) if (!seen.Contains(f.Key)) gone.Add(f.Key);
            foreach (ZDOID id in gone) RemoveLocalFlames(id);

            if (burned > 0) NightFeedersPlugin.NightFeedersLogger.LogInfo($"Sunrise burned away {burned} NightFeeder(s).");
        }

        /// <summary>
        /// Creates one flame root per ZDOID and parents it to the creature; a dedicated server
        /// renders nothing, so it skips this.
        /// </summary>
        private static void ShowLocalFlames(Character character, ZDOID id)
        {
            if (ZNet.instance.IsDedicated()) return;
            if (LocalFlames.TryGetValue(id, out GameObject existing))
            {
                // Flames that are already shown but have no sound yet get
                // another try at the fire loop.
                if (existing != null && existing.GetComponent<AudioSource>() == null) AttachFireLoop(existing);
                return;
            }
            GameObject root = new GameObject("NightFeeders_SunriseFlames");
            // As a child of the character, the flames move with it and are destroyed along with
            // it. The dictionary entry then compares equal to null, which the null checks here and
            // in RemoveLocalFlames handle.
            root.transform.SetParent(character.transform, false);
            root.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            LocalFlames[id] = root;

            // A wide lower flame ring plus a narrower upper one.
            MakeFlames(root.transform, "BodyFlames", 0f, 0.6f, 24f, 0.85f);
            // The upper ring sits 0.75 above the root, with radius 0.38, 13 particles per second
            // and a 0.65 s lifetime.
            MakeFlames(root.transform, "UpperFlames", 0.75f, 0.38f, 13f, 0.65f);
            AttachFireLoop(root);
        }

        /// <summary>
        /// Adds a looping 3D fire sound to a flame root unless it already has one, the cap is
        /// reached or no clip is found.
        /// </summary>
        private static void AttachFireLoop(GameObject flameRoot)
        {
            if (flameRoot == null || flameRoot.GetComponent<AudioSource>() != null) return;

            // Counts the sounds currently attached across every tracked flame. With 8 already
            // playing, the ninth root stays silent.
            int active = 0;
            foreach (GameObject f in LocalFlames.Values)
                if (f != null && f.GetComponent<AudioSource>() != null) active++;
            if (active >= MaxLocalFireLoops) return;

            AudioClip clip = GetFireLoopClip();
            if (clip == null) return;
            AudioSource source = flameRoot.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = clip;
            source.loop = true;
            source.volume = FireLoopVolume;
            // A spatialBlend of 1 makes the sound fully 3D. It is at full volume inside 3 units
            // and rolls off logarithmically out to 20.
            source.spatialBlend = 1f;
            source.rolloffMode = AudioRolloffMode.Logarithmic;
            source.minDistance = 3f;
            source.maxDistance = 20f;
            source.dopplerLevel = 0f;
            source.Play();
        }

        /// <summary>
        /// Returns the cached clip if one was found. Otherwise it searches the sfx_fire_loop prefab
        /// at most once every 3 seconds, and returns null while waiting or when nothing is found.
        /// </summary>
        private static AudioClip GetFireLoopClip()
        {
            if (_fireLoopClip != null) return _fireLoopClip;
            if (Time.time < _nextSoundLookupTime) return null;
            _nextSoundLookupTime = Time.time + 3f;

            GameObject source = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(FireLoopPrefabName) : null;
            if (source != null)
            {
                AudioSource[] audio = source.GetComponentsInChildren<AudioSource>(true);
                // First tries any AudioSource in the prefab, including inactive children, that
                // already holds a clip.
                foreach (AudioSource item in audio) if (item.clip != null) return _fireLoopClip = item.clip;

                // ZSFX keeps its clips in its own fields rather than on an
                // AudioSource.
                Component[] components = source.GetComponentsInChildren<Component>(true);
                foreach (Component component in components)
                {
                    // ZSFX is matched by type name, and its fields are read by reflection.
                    if (component == null || component.GetType().Name != "ZSFX") continue;
                    FieldInfo[] fields = component.GetType().GetFields(BindingFlags.Public |
                                                                        BindingFlags.NonPublic |
                                                                        BindingFlags.Instance);
                    foreach (FieldInfo field in fields)
                    {
                        object value;
                        // A field whose GetValue throws is skipped rather than aborting the
                        // search.
                        try { value = field.GetValue(component); }
                        catch { continue; }
                        if (value is AudioClip clip) return _fireLoopClip = clip;
                        // Collections such as arrays are searched for their first AudioClip
                        // element; a string also enumerates, but its chars never match.
                        if (value is System.Collections.IEnumerable values)
                            foreach (object item in values)
                                if (item is AudioClip itemClip) return _fireLoopClip = itemClip;
                    }
                }
            }

            // The warning is logged once, while retries continue every 3 seconds.
            if (!_warnedMissingFireClip)
            {
                _warnedMissingFireClip = true;
                NightFeedersPlugin.NightFeedersLogger.LogWarning(
                    "Could not find the sfx_fire_loop audio clip. Will retry; sunrise flames still work.");
            }
            return null;
        }

        /// <summary>
        /// Builds one looping flame ParticleSystem as a child of the parent. The height offsets it
        /// upward, particles are emitted through a sphere of the given radius at rate per second,
        /// and lifetime is the longest particle life.
        /// </summary>
        private static void MakeFlames(Transform parent, string name, float height, float radius,
            float rate, float lifetime)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(0f, height, 0f);

            ParticleSystem ps = go.AddComponent<ParticleSystem>();
            var main = ps.main;
            main.duration = 1f;
            main.loop = true;
            main.playOnAwake = false;
            // Each particle lives between 75% and 100% of lifetime; for 0.85 that is 0.6375 to
            // 0.85 seconds.
            main.startLifetime = new ParticleSystem.MinMaxCurve(lifetime * 0.75f, lifetime);
            main.startSpeed = new ParticleSystem.MinMaxCurve(0.65f, 1.6f);
            main.startSize = new ParticleSystem.MinMaxCurve(0.18f, 0.42f);
            main.startRotation = new ParticleSystem.MinMaxCurve(-0.3f, 0.3f);
            // Local simulation keeps emitted particles moving with the creature instead of
            // trailing behind in world space.
            main.simulationSpace = ParticleSystemSimulationSpace.Local;
            main.maxParticles = 60;
            // A negative gravity modifier makes particles drift upward.
            main.gravityModifier = -0.08f;

            var emission = ps.emission;
            emission.rateOverTime = rate;

            var shape = ps.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Sphere;
            shape.radius = radius;
            // A thickness of 1 emits from the whole sphere volume, not just its surface.
            shape.radiusThickness = 1f;

            var col = ps.colorOverLifetime;
            col.enabled = true;
            Gradient grad = new Gradient();
            // Colour runs from yellow through orange to dark red. Alpha fades in to 0.95 by 20% of
            // life and falls to 0 at the end.
            grad.SetKeys(
                new[]
                {
                    new GradientColorKey(new Color(1.0f, 0.90f, 0.25f), 0f),
                    new GradientColorKey(new Color(1.0f, 0.35f, 0.04f), 0.5f),
                    new GradientColorKey(new Color(0.45f, 0.06f, 0.01f), 1f),
                },
                new[]
                {
                    new GradientAlphaKey(0f, 0f),
                    new GradientAlphaKey(0.95f, 0.2f),
                    new GradientAlphaKey(0.65f, 0.65f),
                    new GradientAlphaKey(0f, 1f),
                });
            col.color = grad;

            var size = ps.sizeOverLifetime;
            size.enabled = true;
            // Size starts at half, peaks at 30% of life and shrinks to nothing.
            size.size = new ParticleSystem.MinMaxCurve(1f,
                new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.3f, 1f), new Keyframe(1f, 0f)));

            ParticleSystemRenderer renderer = go.GetComponent<ParticleSystemRenderer>();
            renderer.renderMode = ParticleSystemRenderMode.Billboard;
            Material mat = GetFlameMaterial();
            // Without a material the renderer keeps whatever material it was created with.
            if (mat != null) renderer.sharedMaterial = mat;

            ps.Play();
        }

        /// <summary>
        /// Tries the shaders in order and takes the first found. If none exists it returns null
        /// without caching, so the next call searches again.
        /// </summary>
        private static Material GetFlameMaterial()
        {
            if (_flameMaterial != null) return _flameMaterial;
            Shader shader = Shader.Find("Particles/Standard Unlit")
                            ?? Shader.Find("Legacy Shaders/Particles/Additive")
                            ?? Shader.Find("Particles/Additive")
                            ?? Shader.Find("Sprites/Default");
            if (shader == null) return null;

            // Soft-edged radial flame texture.
            Texture2D tex = new Texture2D(32, 32, TextureFormat.RGBA32, false);
            tex.name = "NightFeeders_FlameSoftCircle";
            tex.wrapMode = TextureWrapMode.Clamp;
            // For a 32-pixel texture, 15.5 is the centre between pixels 15 and 16; dividing by
            // half maps the edges to -1 and 1.
            const float cx = 15.5f, cy = 15.5f, half = 15.5f;
            for (int y = 0; y < 32; y++)
            {
                for (int x = 0; x < 32; x++)
                {
                    float dx = (x - cx) / half;
                    float dy = (y - cy) / half;
                    // Alpha is (1 - r²)² clamped at 0. At the centre it is about 1, where r² is
                    // 0.5 it is 0.25, and at the corner (0,0) r² is 2, so it is 0.
                    float a = Mathf.Pow(Mathf.Clamp01(1f - dx * dx - dy * dy), 2f);
                    tex.SetPixel(x, y, new Color(1f, 1f, 1f, a));
                }
            }
            // No mipmaps are rebuilt, and the texture is made non-readable, which drops its
            // CPU-side copy.
            tex.Apply(false, true);

            _flameMaterial = new Material(shader);
            _flameMaterial.name = "NightFeeders_SunriseFlameMaterial";
            _flameMaterial.mainTexture = tex;
            // Only this shader gets explicit alpha blending without depth writes; 3000 is Unity's
            // Transparent render queue.
            if (shader.name == "Particles/Standard Unlit")
            {
                _flameMaterial.SetFloat("_Mode", 2f);
                _flameMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                _flameMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                _flameMaterial.SetInt("_ZWrite", 0);
                _flameMaterial.EnableKeyword("_ALPHABLEND_ON");
                _flameMaterial.renderQueue = 3000;
            }
            return _flameMaterial;
        }

        /// <summary>
        /// Instantiates the effect prefab at the given position, unrotated. If the prefab is
        /// missing, a warning is logged once and the caller still removes the creature.
        /// </summary>
        private static void SpawnExplosion(Vector3 position)
        {
            GameObject fxPrefab = ZNetScene.instance.GetPrefab(DeathEffectName);
            if (fxPrefab == null)
            {
                if (!_warnedMissingExplosion)
                {
                    _warnedMissingExplosion = true;
                    NightFeedersPlugin.NightFeedersLogger.LogWarning(
                        "Missing 'fx_fireball_staff_explosion' prefab; NightFeeder removal will still work.");
                }
                return;
            }
            Object.Instantiate(fxPrefab, position, Quaternion.identity);
        }

        private static void RemoveLocalFlames(ZDOID id)
        {
            if (!LocalFlames.TryGetValue(id, out GameObject flames)) return;
            // The object may already have been destroyed together with its creature, so only the
            // dictionary entry is left to remove.
            if (flames != null) Object.Destroy(flames);
            LocalFlames.Remove(id);
        }

        /// <summary>
        /// Destroys every tracked flame object and empties the map; this runs on every FixedUpdate
        /// while burning is off, and the count check keeps that cheap.
        /// </summary>
        private static void ClearLocalFlames()
        {
            if (LocalFlames.Count == 0) return;
            foreach (GameObject flames in LocalFlames.Values) if (flames != null) Object.Destroy(flames);
            LocalFlames.Clear();
        }

    }

    /// <summary>
    /// Keeps the configured Fog-event spawn schedule authoritative. When the
    /// event is disabled or it is not an event night, NightFeeder entries in
    /// the vanilla spawn lists are switched off for the duration of
    /// UpdateSpawning and switched back on afterwards. Every other creature
    /// remains completely unchanged.
    /// </summary>
    [HarmonyPatch(typeof(SpawnSystem), "UpdateSpawning")]
    internal static class NightFeederSpawnSchedulePatch
    {
        /// <summary>
        /// Holds the same names as the set in CreatureManagerDespawn; both sets must change
        /// together for spawning and burning to cover the same prefabs.
        /// </summary>
        private static readonly HashSet<string> NightFeederNames = new HashSet<string>(
            new[]
            {
                "Zombie_Selririo1", "Zombie_Selririo2", "Zombie_Selririo3",
                "Zombie_Crawler_Selririo", "Zombie_Brute_Selririo", "Zombie_Bat_Selririo",
                "Zombie_Croc_Selririo", "Zombie_Goblin_Selririo1", "Zombie_Goblin_Selririo2",
                "Zombie_Squito_Selririo", "ZombieTrollBerserker_Selririo",
                "Zombie_Dancer_Selririo", "ZombieTrollBerserker_Dancer_Selririo", "Zombie_Tyrant_Selririo",
            },
            System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Spawning is allowed only when EventEnabled is set and the schedule reports an event
        /// night; a null config entry blocks it.
        /// </summary>
        private static bool ShouldAllowSpawning()
        {
            if (NightFeeders.Registration.Config.EventEnabled == null || !NightFeeders.Registration.Config.EventEnabled.Value)
                return false;
            return NightFeeders.Core.NightFeederSchedule.IsEventNight();
        }

        /// <summary>
        /// Reflectively walks the SpawnSystem/SpawnSystemList graph and
        /// disables ONLY entries whose prefab is exactly one of this mod's 14
        /// NightFeeder variants. Every other spawn entry is untouched.
        /// </summary>
        private static void Prefix(SpawnSystem __instance,
                                    out List<SpawnSystem.SpawnData> __state)
        {
            // __state is always a non-null list, so the postfix and finalizer can restore without
            // checks.
            __state = new List<SpawnSystem.SpawnData>();
            if (__instance == null) return;
            if (ShouldAllowSpawning()) return;

            // Tracks entries already visited, so an entry reachable through several fields is
            // handled once.
            HashSet<SpawnSystem.SpawnData> seen = new HashSet<SpawnSystem.SpawnData>();
            // Walks every field declared directly on SpawnSystem. A field that cannot be read is
            // skipped.
            foreach (FieldInfo field in AccessTools.GetDeclaredFields(typeof(SpawnSystem)))
            {
                object value;
                try { value = field.GetValue(__instance); }
                catch { continue; }
                DisableEntries(value, __state, seen, 0);
            }
        }

        /// <summary>
        /// Recursive walk over fields, collections and SpawnSystemList objects. Matching enabled
        /// entries are disabled and recorded in changed.
        /// </summary>
        private static void DisableEntries(object value,
                                           List<SpawnSystem.SpawnData> changed,
                                           HashSet<SpawnSystem.SpawnData> seen,
                                           int depth)
        {
            // Depth is capped at 3. For example, a list field at 0 holds list objects at 1, their
            // m_spawners at 2 and the entries at 3. Strings are excluded because they enumerate as
            // chars.
            if (value == null || depth > 3 || value is string) return;

            if (value is SpawnSystem.SpawnData data)
            {
                // Entries that were already disabled are never recorded, so a restore cannot
                // switch on something that was off before.
                if (!seen.Add(data) || !data.m_enabled || data.m_prefab == null)
                    return;
                // A name like "Zombie_Selririo1(Clone)" becomes "Zombie_Selririo1" before
                // matching.
                string name = data.m_prefab.name.Replace("(Clone)", "").Trim();
                if (!NightFeederNames.Contains(name)) return;
                data.m_enabled = false;
                changed.Add(data);
                return;
            }

            if (value is System.Collections.IEnumerable enumerable)
            {
                foreach (object item in enumerable)
                    DisableEntries(item, changed, seen, depth + 1);
                return;
            }

            // For any object whose type name contains SpawnSystemList, the walk follows its
            // m_spawners field.
            if (value.GetType().Name.IndexOf("SpawnSystemList",
                    System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                FieldInfo list = AccessTools.Field(value.GetType(), "m_spawners");
                if (list != null) DisableEntries(list.GetValue(value), changed, seen, depth + 1);
            }
        }

        /// <summary>
        /// Re-enables the recorded entries and clears the list. Harmony runs both the postfix and
        /// the finalizer, so the second call finds an empty list and does nothing.
        /// </summary>
        private static void Restore(List<SpawnSystem.SpawnData> changed)
        {
            if (changed == null) return;
            foreach (SpawnSystem.SpawnData data in changed)
                if (data != null) data.m_enabled = true;
            changed.Clear();
        }

        private static void Postfix(List<SpawnSystem.SpawnData> __state)
        {
            Restore(__state);
        }

        /// <summary>
        /// Restores even when UpdateSpawning throws. Returning the incoming exception leaves it
        /// unchanged: null on success, the same exception otherwise.
        /// </summary>
        private static System.Exception Finalizer(
            System.Exception __exception, List<SpawnSystem.SpawnData> __state)
        {
            Restore(__state);
            return __exception;
        }
    }

    [HarmonyPatch(typeof(Player), "OnSpawned")]
    public static class Selririo_PlayerOnSpawned
    {
        private static void Postfix(Player __instance)
        {
            // Only the player object this peer owns is checked; a null reward setting counts as
            // off.
            if (__instance == null || !__instance.IsOwner()) return;
            if (!(NightFeeders.Registration.Config.FirstLoginRewardEnabled?.Value ?? false)) return;

            // The coroutine runs on the player, so it stops if that player object is destroyed
            // before the 2 seconds pass.
            __instance.StartCoroutine(DelayedRewardCheck(__instance));
        }

        private static System.Collections.IEnumerator DelayedRewardCheck(Player player)
        {
            yield return new UnityEngine.WaitForSeconds(2f);
            NightFeeders.Core.FirstLoginReward.CheckAndRewardPlayer(player);
        }
    }

    public static class FogMusicPatch
    {
        // Music registered with MusicMan using these names. Prefixed with
        // "themistfeeds_" so it never collides with vanilla music names.
        private const string DefaultMusicName = "themistfeeds_night_default";
        /// <summary>
        /// Combined with the lowercased biome name: Heightmap.Biome.BlackForest becomes
        /// "themistfeeds_night_blackforest".
        /// </summary>
        private const string BiomeMusicPrefix = "themistfeeds_night_";

        /// <summary>
        /// Gives write access to EnvMan's m_ambientMusic, which the ambient music postfix
        /// overwrites.
        /// </summary>
        private static readonly AccessTools.FieldRef<EnvMan, string> AmbientMusicRef =
            AccessTools.FieldRefAccess<EnvMan, string>("m_ambientMusic");

        private static bool _defaultRegistered;
        private static readonly HashSet<Heightmap.Biome> _registeredBiomes = new HashSet<Heightmap.Biome>();
        /// <summary>
        /// Remember what was last logged, so the music log line appears only when the biome or
        /// chosen track changes.
        /// </summary>
        private static Heightmap.Biome _lastLoggedBiome = Heightmap.Biome.None;
        private static string _lastLoggedTrack;

        /// <summary>
        /// Resolve a clip from whatever shape the modder bundled: a raw
        /// AudioClip asset, or a GameObject/prefab containing an AudioClip.
        /// </summary>
        private static AudioClip LoadClip(AssetBundle bundle, string clipName)
        {
            // An AudioClip asset of that name wins. Otherwise a GameObject asset is checked for an
            // AudioSource in itself or its children, and if neither holds a clip the result is
            // null.
            AudioClip clip = bundle.LoadAsset<AudioClip>(clipName);
            if (clip != null) return clip;

            GameObject go = bundle.LoadAsset<GameObject>(clipName);
            if (go != null)
            {
                AudioSource src = go.GetComponentInChildren<AudioSource>();
                if (src != null && src.clip != null) return src.clip;
            }
            return null;
        }

        /// <summary>
        /// For "a, ,b" the names are trimmed and the blank one skipped. Clips that fail to load are
        /// logged and left out, so the result can be shorter than the list or empty.
        /// </summary>
        private static AudioClip[] LoadClipList(AssetBundle bundle, string commaList)
        {
            if (string.IsNullOrEmpty(commaList)) return System.Array.Empty<AudioClip>();
            string[] names = commaList.Split(',');
            var list = new List<AudioClip>();
            foreach (string entry in names)
            {
                string clipName = entry.Trim();
                if (string.IsNullOrEmpty(clipName)) continue;
                AudioClip c = LoadClip(bundle, clipName);
                if (c != null) list.Add(c);
                else
                    NightFeedersPlugin.NightFeedersLogger.LogWarning(
                        $"Could not load AudioClip '{clipName}' from bundle 'themistfeeds'. Skipped.");
            }
            return list.ToArray();
        }

        /// <summary>
        /// Registers the fog tracks on each MusicMan Awake, after the vanilla setup has run.
        /// </summary>
        [HarmonyPatch(typeof(MusicMan), "Awake")]
        private static class Selririo_MusicManAwake
        {
            private static void Postfix(MusicMan __instance)
            {
                RegisterAll(__instance);
            }
        }

        /// <summary>
        /// Loads the default and per-biome tracks from the bundle. Without the bundle, nothing is
        /// registered and fog keeps vanilla music.
        /// </summary>
        private static void RegisterAll(MusicMan musicMan)
        {
            if (musicMan == null) return;

            AssetBundle bundle = NightFeedersPlugin.GetAssetBundle(NightFeedersPlugin.BundleName);
            if (bundle == null)
            {
                NightFeedersPlugin.NightFeedersLogger.LogWarning(
                    "Asset bundle 'themistfeeds' not found. Fog music disabled.");
                return;
            }

            // Default track(s).
            string rawDefault = NightFeeders.Registration.Config.FogSFX.Value?.Trim();
            // The default name is registered, and _defaultRegistered set, only when at least one
            // default clip loaded.
            if (!string.IsNullOrEmpty(rawDefault))
            {
                AudioClip[] loaded = LoadClipList(bundle, rawDefault);
                if (loaded.Length > 0)
                {
                    RegisterNamedMusic(musicMan, DefaultMusicName, loaded);
                    _defaultRegistered = true;
                    NightFeedersPlugin.NightFeedersLogger.LogInfo(
                        $"Registered default fog music '{DefaultMusicName}' with {loaded.Length} clip(s): {string.Join(", ", loaded.Select(c => c.name))}.");
                }
            }

            // Per-biome overrides. Format: "Meadows: ancient_ambience_01; Mountain: ancient_ambience_02,ancient_ambience_03"
            string rawPerBiome = NightFeeders.Registration.Config.FogMusicPerBiome.Value?.Trim();
            if (!string.IsNullOrEmpty(rawPerBiome))
            {
                RegisterPerBiome(musicMan, bundle, rawPerBiome);
            }

            // Warns only when neither a default nor any biome track was registered.
            if (!_defaultRegistered && _registeredBiomes.Count == 0)
            {
                NightFeedersPlugin.NightFeedersLogger.LogWarning(
                    "No fog music clips could be loaded. Fog will play vanilla biome music.");
            }
        }

        /// <summary>
        /// Parses entries like "Meadows: a; Mountain: b,c". Entries are split on ';' and each one
        /// at its first ':'.
        /// </summary>
        private static void RegisterPerBiome(MusicMan musicMan, AssetBundle bundle, string raw)
        {
            if (string.IsNullOrEmpty(raw)) return;
            string[] entries = raw.Split(';');
            foreach (string entry in entries)
            {
                string e = entry.Trim();
                if (string.IsNullOrEmpty(e)) continue;
                int colon = e.IndexOf(':');
                // colon is -1 or 0 when there is no ':' or no biome name, and it is the last index
                // when no clips follow. All of these are skipped.
                if (colon <= 0 || colon >= e.Length - 1)
                {
                    NightFeedersPlugin.NightFeedersLogger.LogWarning(
                        $"Invalid per-biome music entry '{e}'. Expected 'Biome: clip1, clip2'.");
                    continue;
                }
                string biomeName = e.Substring(0, colon).Trim();
                string clipsPart = e.Substring(colon + 1).Trim();

                // Biome names match case-insensitively; None is rejected, as it names no biome.
                if (!System.Enum.TryParse(biomeName, true, out Heightmap.Biome biome) ||
                    biome == Heightmap.Biome.None)
                {
                    NightFeedersPlugin.NightFeedersLogger.LogWarning(
                        $"Unknown biome '{biomeName}' in per-biome music config. Valid values: Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean.");
                    continue;
                }

                AudioClip[] loaded = LoadClipList(bundle, clipsPart);
                if (loaded.Length == 0)
                {
                    NightFeedersPlugin.NightFeedersLogger.LogWarning(
                        $"No valid clips loaded for biome '{biomeName}'. Skipped.");
                    continue;
                }

                // The biome registered here uses the same name the ambient-music postfix builds,
                // so the two formats must stay in step.
                string musicName = BiomeMusicPrefix + biome.ToString().ToLowerInvariant();
                RegisterNamedMusic(musicMan, musicName, loaded);
                _registeredBiomes.Add(biome);
                NightFeedersPlugin.NightFeedersLogger.LogInfo(
                    $"Registered fog music for {biome} ('{musicName}') with {loaded.Length} clip(s): {string.Join(", ", loaded.Select(c => c.name))}.");
            }
        }

        /// <summary>
        /// Adds a looping ambient entry to MusicMan's list, creating the list if it is null, and
        /// indexes it by hash so it can be looked up by name.
        /// </summary>
        private static void RegisterNamedMusic(MusicMan musicMan, string name, AudioClip[] clips)
        {
            var entry = new MusicMan.NamedMusic
            {
                m_name = name,
                m_clips = clips,
                m_volume = 1f,
                m_fadeInTime = 3f,
                m_alwaysFadeout = true,
                m_loop = true,
                m_resume = false,
                m_enabled = true,
                m_ambientMusic = true,
            };

            if (musicMan.m_music == null)
                musicMan.m_music = new List<MusicMan.NamedMusic>();
            musicMan.m_music.Add(entry);

            // MusicMan builds m_musicHashes from m_music once, in Awake.
            // Entries added after Awake need to be hashed in manually.
            var hashes = Traverse.Create(musicMan).Field("m_musicHashes")
                .GetValue<Dictionary<int, MusicMan.NamedMusic>>();
            if (hashes != null)
            {
                // Keyed by the stable hash of the name; registering the same name again overwrites
                // the older hashed entry.
                hashes[entry.m_name.GetStableHashCode()] = entry;
            }
        }

        // While fog is active, replace the ambient music with the fog track
        // registered for the local player's biome.
        [HarmonyPatch(typeof(EnvMan), "UpdateAmbientMusic")]
        private static class Selririo_EnvManUpdateAmbientMusic
        {
            private static void Postfix(EnvMan __instance)
            {
                // Does nothing unless fog is active and both MusicMan and the local player exist.
                if (!NightFeeders.Core.FogController.IsFogActive) return;
                if (MusicMan.m_instance == null) return;
                if (Player.m_localPlayer == null) return;

                Heightmap.Biome biome = Player.m_localPlayer.GetCurrentBiome();

                // Pick the per-biome track if one was registered, falling
                // back to the global default, falling back to vanilla.
                string chosen = null;
                // In Swamp, with only a Meadows track and a default registered, chosen is the
                // default name. With neither registered it stays null and the vanilla value is
                // kept.
                if (_registeredBiomes.Contains(biome))
                    chosen = BiomeMusicPrefix + biome.ToString().ToLowerInvariant();
                else if (_defaultRegistered)
                    chosen = DefaultMusicName;

                if (chosen != null)
                {
                    AmbientMusicRef(__instance) = chosen;
                }

                // Logs only on change, not on every UpdateAmbientMusic call.
                if (biome != _lastLoggedBiome || chosen != _lastLoggedTrack)
                {
                    _lastLoggedBiome = biome;
                    _lastLoggedTrack = chosen;
                    NightFeedersPlugin.NightFeedersLogger.LogInfo(
                        $"[Fog Music] biome={biome} registeredBiomes=[{string.Join(",", _registeredBiomes)}] selected={chosen ?? "<none>"}");
                }
            }
        }
    }
}
