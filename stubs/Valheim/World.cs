// Stand-in for the game Valheim (assembly_valheim): time of day, environments, biomes, ground,
// music and the spawn system. Global namespace, all members public, as in a publicized DLL.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Imitates the world side of the game. EnvMan derives day or night from ZNet's clock, and on each
/// fixed step it applies the forced environment's fog to RenderSettings and names an ambient track,
/// which MusicMan finds by name hash and starts. WorldGenerator maps x to a biome, and SpawnSystem
/// spawns groups around the local player from its lists, filtered by biome, time of day and
/// interval.
/// </summary>
public class EnvSetup
{
    public string m_name;
    public float m_fogDensity;
    public Color m_fogColor;
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;
    public long m_dayLengthSec = 1800L;
    public List<EnvSetup> m_environments = new List<EnvSetup>
    {
        new EnvSetup { m_name = "Clear", m_fogDensity = 0.001f, m_fogColor = new Color(0.6f, 0.7f, 0.8f) },
        new EnvSetup { m_name = "Misty", m_fogDensity = 0.02f, m_fogColor = new Color(0.5f, 0.5f, 0.5f) },
        new EnvSetup { m_name = "Fader", m_fogDensity = 0.005f, m_fogColor = new Color(0.2f, 0.2f, 0.25f) },
    };
    public string m_forceEnv = "";
    public EnvSetup m_currentEnv;
    public string m_ambientMusic;

    public void Awake() => instance = this;

    // Day runs from a quarter to three quarters of each day.
    public static bool IsDay()
    {
        if (instance == null || ZNet.instance == null) return false;
        double fraction = ZNet.instance.GetTimeSeconds() % instance.m_dayLengthSec / instance.m_dayLengthSec;
        return fraction >= 0.25 && fraction < 0.75;
    }

    public int GetCurrentDay() => (int)(ZNet.instance.GetTimeSeconds() / m_dayLengthSec);

    public void FixedUpdate()
    {
        // When no environment's name equals the forced one, this stub falls back to the first
        // entry, whereas the game picks an environment from the biome's weather list.
        SetEnv(m_environments.Find(e => e.m_name == m_forceEnv) ?? m_environments[0]);
        UpdateAmbientMusic();
    }

    public void SetEnv(EnvSetup env)
    {
        m_currentEnv = env;
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.ExponentialSquared;
        RenderSettings.fogDensity = env.m_fogDensity;
        RenderSettings.fogColor = env.m_fogColor;
    }

    public void UpdateAmbientMusic() => m_ambientMusic = IsDay() ? "day" : "night";
    public void SetForceEnvironment(string env) => m_forceEnv = env;
}

public class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome
    {
        None = 0, Meadows = 1, Swamp = 2, Mountain = 4, BlackForest = 8, Plains = 16,
        AshLands = 32, DeepNorth = 64, Ocean = 256, Mistlands = 512
    }
}

// The world's fixed map: bands 1000 m wide along x, from x = 0; west of 0 and east of 8000 is Ocean.
public class WorldGenerator
{
    public static WorldGenerator instance;

    private static readonly Heightmap.Biome[] Bands =
    {
        Heightmap.Biome.Meadows, Heightmap.Biome.BlackForest, Heightmap.Biome.Swamp, Heightmap.Biome.Mountain,
        Heightmap.Biome.Plains, Heightmap.Biome.Mistlands, Heightmap.Biome.AshLands, Heightmap.Biome.DeepNorth
    };

    public Heightmap.Biome GetBiome(Vector3 point)
    {
        int band = Mathf.FloorToInt(point.x / 1000f);
        return band >= 0 && band < Bands.Length ? Bands[band] : Heightmap.Biome.Ocean;
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public void Awake() => instance = this;

    // The ground is flat, at height 0.
    public bool FindFloor(Vector3 p, out float height)
    {
        height = 0f;
        return true;
    }
}

public class MusicMan : MonoBehaviour
{
    public static MusicMan m_instance;
    public List<NamedMusic> m_music = new List<NamedMusic>();
    private Dictionary<int, NamedMusic> m_musicHashes = new Dictionary<int, NamedMusic>();
    public AudioSource m_musicSource;
    public NamedMusic m_currentMusic;

    public class NamedMusic
    {
        public string m_name = "";
        public AudioClip[] m_clips = new AudioClip[0];
        public float m_volume = 1f;
        public float m_fadeInTime = 3f;
        public bool m_alwaysFadeout, m_loop, m_resume, m_enabled = true, m_ambientMusic;
    }

    public void Awake()
    {
        m_instance = this;
        m_musicSource = gameObject.AddComponent<AudioSource>();
        foreach (NamedMusic music in m_music) m_musicHashes[music.m_name.GetStableHashCode()] = music;
    }

    // Plays the track that the environment asks for.
    public void Update()
    {
        string name = EnvMan.instance != null ? EnvMan.instance.m_ambientMusic : null;
        if (name == null || !m_musicHashes.TryGetValue(name.GetStableHashCode(), out NamedMusic music)) return;
        if (music == m_currentMusic || !music.m_enabled || music.m_clips.Length == 0) return;
        m_currentMusic = music;
        m_musicSource.clip = music.m_clips[UnityEngine.Random.Range(0, music.m_clips.Length)];
        m_musicSource.loop = music.m_loop;
        m_musicSource.Play();
    }
}

public class SpawnSystem : MonoBehaviour
{
    public List<SpawnSystemList> m_spawnLists = new List<SpawnSystemList>();
    public Dictionary<SpawnData, double> m_lastSpawned = new Dictionary<SpawnData, double>();

    public class SpawnData
    {
        public string m_name = "";
        public bool m_enabled = true;
        public GameObject m_prefab;
        public Heightmap.Biome m_biome;
        public int m_maxSpawned = 1;
        public float m_spawnInterval = 4f;
        public int m_groupSizeMin = 1, m_groupSizeMax = 1;
        public bool m_spawnAtNight = true, m_spawnAtDay = true;
        public bool m_huntPlayer;
    }

    public void Awake() { }
    public void FixedUpdate() => UpdateSpawning();

    // Each enabled entry that fits the player's biome and the time spawns a group near the player,
    // once per interval, up to its maximum alive.
    public void UpdateSpawning()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return;
        double now = ZNet.instance.GetTimeSeconds();
        Heightmap.Biome biome = player.GetCurrentBiome();
        bool day = EnvMan.IsDay();
        foreach (SpawnData data in m_spawnLists.SelectMany(l => l.m_spawners).ToArray())
        {
            if (!data.m_enabled || data.m_prefab == null || (data.m_biome & biome) == 0) continue;
            if (day ? !data.m_spawnAtDay : !data.m_spawnAtNight) continue;
            if (m_lastSpawned.TryGetValue(data, out double last) && now - last < data.m_spawnInterval) continue;
            m_lastSpawned[data] = now;
            int alive = FindObjectsOfType<Character>().Count(c => Utils.GetPrefabName(c.gameObject) == data.m_prefab.name);
            int count = Math.Min(UnityEngine.Random.Range(data.m_groupSizeMin, data.m_groupSizeMax + 1), data.m_maxSpawned - alive);
            for (int i = 0; i < count; i++)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle * 30f;
                Instantiate(data.m_prefab, player.transform.position + new Vector3(offset.x, 0f, offset.y), Quaternion.identity);
            }
        }
    }
}

public class SpawnSystemList : MonoBehaviour
{
    public List<SpawnSystem.SpawnData> m_spawners = new List<SpawnSystem.SpawnData>();
}
