// Stand-in for the game Valheim (assembly_valheim): loading a world, the game's own part. One call
// makes the managers with the vanilla prefabs that the plug-in looks up, wakes them in the game's
// order and spawns the local player.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public static class Game
{
    // Assets of the game, the same in every world.
    private static readonly AudioMixerGroup SfxGroup = new AudioMixerGroup { name = "SFX" };
    private static readonly AudioClip FireLoopClip = AudioClip.Create("fire_loop", 1, 1, 44100, false);

    public static Player LoadWorld(Vector3 spawnPoint, long playerID, bool admin = true)
    {
        SceneManager.LoadScene("main");
        WorldGenerator.instance = new WorldGenerator();

        GameObject knife = Prefab("sfx_knife_swing", typeof(AudioSource));
        knife.GetComponent<AudioSource>().outputAudioMixerGroup = SfxGroup;
        GameObject fireLoop = Prefab("sfx_fire_loop", typeof(AudioSource), typeof(ZSFX));
        fireLoop.GetComponent<ZSFX>().m_audioClips = new[] { FireLoopClip };
        GameObject explosion = Prefab("fx_fireball_staff_explosion");
        GameObject totem = Item("GoblinTotem", "$item_goblintotem");
        GameObject scrap = Item("BlackMetalScrap", "$item_blackmetalscrap");
        GameObject hammer = Item("Hammer", "$item_hammer");
        hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = Prefab("_HammerPieceTable", typeof(PieceTable)).GetComponent<PieceTable>();
        GameObject greyling = Prefab("Greyling", typeof(Character), typeof(ZNetView), typeof(MonsterAI));

        ZNet net = Manager<ZNet>();
        net.m_isAdmin = admin;
        ZNetScene scene = Manager<ZNetScene>();
        scene.m_prefabs.AddRange(new[] { fireLoop, explosion, totem, scrap, hammer, greyling, knife });
        ObjectDB db = Manager<ObjectDB>();
        db.m_items.AddRange(new[] { totem, scrap, hammer });
        ZoneSystem zones = Manager<ZoneSystem>();
        EnvMan env = Manager<EnvMan>();
        MusicMan music = Manager<MusicMan>();
        foreach (string track in new[] { "day", "night" })
            music.m_music.Add(new MusicMan.NamedMusic { m_name = track, m_clips = new[] { AudioClip.Create(track, 1, 1, 44100, false) }, m_loop = true, m_ambientMusic = true });
        Hud hud = Manager<Hud>();
        MessageHud messages = Manager<MessageHud>();
        SpawnSystem spawner = Manager<SpawnSystem>();
        SpawnSystemList vanilla = spawner.gameObject.AddComponent<SpawnSystemList>();
        vanilla.m_spawners.Add(new SpawnSystem.SpawnData { m_name = "Greyling", m_prefab = greyling, m_biome = Heightmap.Biome.Meadows, m_maxSpawned = 2, m_spawnInterval = 60f, m_spawnAtDay = false });
        spawner.m_spawnLists.Add(vanilla);

        foreach (MonoBehaviour manager in new MonoBehaviour[] { net, scene, db, zones, env, music, hud, messages, spawner })
            manager.gameObject.SetActive(true);

        GameObject body = new GameObject("Player");
        body.SetActive(false);
        body.AddComponent<ZNetView>();
        Player player = body.AddComponent<Player>();
        player.m_playerID = playerID;
        player.m_faction = Character.Faction.Players;
        body.transform.position = spawnPoint;
        body.SetActive(true);
        Player.m_localPlayer = player;
        player.OnSpawned();
        return player;
    }

    // A prefab: never woken, so it stays out of the running scene.
    private static GameObject Prefab(string name, params Type[] components)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        foreach (Type type in components) prefab.AddComponent(type);
        return prefab;
    }

    private static GameObject Item(string name, string token)
    {
        GameObject item = Prefab(name, typeof(ItemDrop));
        item.GetComponent<ItemDrop>().m_itemData.m_shared.m_name = token;
        return item;
    }

    private static T Manager<T>() where T : MonoBehaviour => Prefab(typeof(T).Name, typeof(T)).GetComponent<T>();
}
