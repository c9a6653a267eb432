/*
 * Checks that the plug-in's content reaches the game's registries after Host.Load has reset the
 * settings and started a world with the player at x 500, which is the Meadows band. It checks text
 * tokens, items and prefabs, creature prefabs with their drops and spawn entries, and the tree
 * pieces on the Hammer. It also shows that one prefab missing from the bundle fails alone. Three
 * helpers serve the tests: one localizes a token, one finds a prefab's single spawn entry across
 * every SpawnSystemList, and one reads the Hammer's build pieces in order.
 */
using System.Linq;
using NightFeeders.Registration;
using UnityEngine;
using Xunit;

namespace NightFeeders.Tests;

public class ContentTests
{
    /// <summary>
    /// Each of these must be the same object in ObjectDB and ZNetScene, and its name token must
    /// localize.
    /// </summary>
    private static readonly string[] Items =
    {
        "ZTroll_Throw_Selririo", "ATK_ZT_Leap_Selririo", "ATK_latchswipe", "Z_TBite_Selririo", "Z_TTHrow_Selririo",
        "Z_groundslam_Selririo", "Z_Taunt_Selririo", "ATK_Ztaunt_Selririo", "ATK_Ztaunt_Selririo2", "ATK_NFBat_Latch_Selririo",
        "NFTroll_taunt", "ATK_ZBATtaunt_Selririo", "ATK_ZBATtaunt_Selririo2", "OdinOak_Seed", "OdinOak_Cosmic_Seed",
        "Crossbow_Silver_Deadeye_Selririo", "BoltSilver_Selririo"
    };

    /// <summary>
    /// These only need a ZNetScene entry.
    /// </summary>
    private static readonly string[] Prefabs =
    {
        "sfx_themistiswatchingyou", "Zombie_Brute_Projectile_Selririo", "sfx_zomattackscream_Selririo", "sfx_zomTscream_Selririo",
        "sfx_alert_sfx_idle_zt", "sfx_idle_zt", "sfx_Roar_Tyrant_Selririo", "ztyrant_throw_projectile_Selririo", "tyrant_spawn_Selririo",
        "sfx_nfbat_howl_Selririo", "sfx_flap_NF_Selririo", "Mist_NightfeederFX", "sfx_nf_idlebat_howl_Selririo2", "fx_nf_death",
        "fx_terrorquito_hit_Selririo", "arbalest_projectile_silver_Selririo", "vfx_arbalestsilver_fire_Selririo", "vfx_arrowhitsilver_Selririo"
    };

    /// <summary>
    /// Each of these is expected to carry the Boss faction.
    /// </summary>
    private static readonly string[] Creatures =
    {
        "Zombie_Selririo1", "Zombie_Selririo2", "Zombie_Crawler_Selririo", "Zombie_Brute_Selririo", "ZombieTrollBerserker_Selririo",
        "Zombie_Bat_Selririo", "Zombie_Dancer_Selririo", "ZombieTrollBerserker_Dancer_Selririo", "Zombie_Goblin_Selririo1",
        "Zombie_Goblin_Selririo2", "Zombie_Squito_Selririo"
    };

    private static string English(string token) => Localization.instance.Localize(token);

    /// <summary>
    /// SingleOrDefault gives null when no entry uses the prefab and throws when two do, so a
    /// passing lookup also proves the entry is unique.
    /// </summary>
    private static SpawnSystem.SpawnData Entry(string prefab) => Object.FindObjectsOfType<SpawnSystemList>()
        .SelectMany(l => l.m_spawners).SingleOrDefault(d => d.m_prefab.name == prefab);

    /// <summary>
    /// The order of the returned pieces is the Hammer's list order, which the tree test compares
    /// exactly.
    /// </summary>
    private static Piece[] Hammer() => ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>()
        .m_itemData.m_shared.m_buildPieces.m_pieces.Select(p => p.GetComponent<Piece>()).ToArray();

    [Fact]
    public void EnglishNamesEnterTheGameTextTable()
    {
        Host.Load();
        Assert.Equal("Odin's Oak Seed", English("$item_odinoak_seed"));
        Assert.Equal("Odin's Tree of Protection", English("$piece_tree_ofprotection_selririo"));
        Assert.Equal("Nightfeeder Goblin Crawler", English("$enemy_zombie_goblin_selririo2"));
    }

    [Fact]
    public void ItemsJoinObjectDBAndZNetSceneWithEnglishNamesAndPrefabsJoinZNetScene()
    {
        Host.Load();
        foreach (string item in Items)
        {
            // Assert.Same requires one shared instance, not two equal copies.
            Assert.Same(ObjectDB.instance.GetItemPrefab(item), ZNetScene.instance.GetPrefab(item));
            // No '$' may be left after localizing, so every item's name token must have an English
            // text.
            Assert.DoesNotContain("$", English(ObjectDB.instance.GetItemPrefab(item).GetComponent<ItemDrop>().m_itemData.m_shared.m_name));
        }
        Assert.Equal("Silver Deadeye Bolt", English("$item_boltsilver_selririo"));
        Assert.All(Prefabs, p => Assert.NotNull(ZNetScene.instance.GetPrefab(p)));
    }

    [Fact]
    public void APrefabTheBundleLacksFailsForThatAssetAlone()
    {
        // "OdinOak_Seeds" differs from the real "OdinOak_Seed" by one letter. The item is built
        // before Load, so its Prefab is null at once and the error is already in the log.
        var missing = new ItemManager.Item("themistfeeds", "OdinOak_Seeds", "assets");
        missing.Name.English("Not here");
        Assert.Null(missing.Prefab);
        Assert.Contains("Prefab 'OdinOak_Seeds' is not in the asset bundle 'themistfeeds'.", Host.Log);
        Host.Load();
        // After Load the bad name is absent while the correct seed is still registered, so one
        // failing asset does not stop the rest.
        Assert.Null(ObjectDB.instance.GetItemPrefab("OdinOak_Seeds"));
        Assert.NotNull(ObjectDB.instance.GetItemPrefab("OdinOak_Seed"));
    }

    [Fact]
    public void CreaturesJoinWithFactionNamesDropsAndSpawnEntries()
    {
        Host.Load();
        Assert.All(Creatures, c => Assert.Equal(Character.Faction.Boss, ZNetScene.instance.GetPrefab(c).GetComponent<Character>().m_faction));
        CharacterDrop.Drop[] drops = ZNetScene.instance.GetPrefab("Zombie_Goblin_Selririo1").GetComponent<CharacterDrop>().m_drops.ToArray();
        // Tuples are prefab name, minimum, maximum and chance, in registration order: a 5% totem
        // and a 50% scrap drop.
        Assert.Equal(new[] { ("GoblinTotem", 1, 1, 0.05f), ("BlackMetalScrap", 1, 1, 0.5f) },
            drops.Select(d => (d.m_prefab.name, d.m_amountMin, d.m_amountMax, d.m_chance)));
        SpawnSystem.SpawnData zombie = Entry("Zombie_Selririo1"), troll = Entry("ZombieTrollBerserker_Selririo");
        // The zombie entry spawns in Meadows in groups of 2 to 4, every 600 s, at night only, with
        // at most 4 alive, and it hunts the player.
        Assert.Equal((Heightmap.Biome.Meadows, 2, 4, 600f, true, false, 4, true),
            (zombie.m_biome, zombie.m_groupSizeMin, zombie.m_groupSizeMax, zombie.m_spawnInterval, zombie.m_spawnAtNight, zombie.m_spawnAtDay, zombie.m_maxSpawned, zombie.m_huntPlayer));
        Assert.Equal((Heightmap.Biome.BlackForest, 120f, 2), (troll.m_biome, troll.m_spawnInterval, troll.m_maxSpawned));
    }

    [Fact]
    public void DancersGetNoSpawnEntry()
    {
        Host.Load();
        Assert.NotNull(ZNetScene.instance.GetPrefab("Zombie_Dancer_Selririo"));
        // Both dancer prefabs exist but neither has a spawn entry, while the Squito, listed next
        // to them, does.
        Assert.Null(Entry("Zombie_Dancer_Selririo"));
        Assert.Null(Entry("ZombieTrollBerserker_Dancer_Selririo"));
        Assert.NotNull(Entry("Zombie_Squito_Selririo"));
    }

    [Fact]
    public void TreesJoinTheHammerWithSeedCostsAndTheOakTakesTheEngineShader()
    {
        Host.Load();
        Piece[] pieces = Hammer();
        Assert.Equal(new[] { "Giant_OakTree_Selririo", "Giant_Cosmic_OakTree_Selririo", "Tree_OfProtection_Selririo" }, pieces.Select(p => p.name));
        Assert.All(pieces, p => Assert.Equal(Piece.PieceCategory.Misc, p.m_category));
        // Each piece costs exactly one seed. The cosmic oak and the tree of protection share the
        // cosmic seed, and only the tree of protection does not return it when removed.
        Assert.Equal(new[] { ("OdinOak_Seed", 1, true), ("OdinOak_Cosmic_Seed", 1, true), ("OdinOak_Cosmic_Seed", 1, false) },
            pieces.Select(p => p.m_resources.Single()).Select(r => (r.m_resItem.name, r.m_amount, r.m_recover)));
        Assert.Equal("Odin's Oak Tree", English(pieces[0].m_name));
        // The oak's material must use the very shader that Shader.Find("Standard") returns.
        Assert.Same(Shader.Find("Standard"), pieces[0].GetComponent<MeshRenderer>().sharedMaterial.shader);
    }

    [Fact]
    public void TreeOfProtectionIsWithheldFromAPlayerWhoIsNoAdmin()
    {
        // admin: false reloads the world with ZNet reporting no admin or host, so only the two oak
        // pieces may stay on the Hammer.
        Host.Load(admin: false);
        Assert.DoesNotContain(Hammer(), p => p.name == "Tree_OfProtection_Selririo");
        Assert.Equal(2, Hammer().Length);
    }
}
