/*
 * Loads item prefabs and supporting sound, effect and projectile prefabs from the named asset
 * bundle using the ItemManager library. RegisterAll forwards to RegisterItems, which creates each
 * ItemManager.Item, keeps it in a static property and sets its English name and description. It
 * then registers the remaining non-item prefabs through PrefabManager.RegisterPrefab without
 * keeping any handle. Some of these names are used elsewhere as plain strings: OdinOak_Seed and
 * OdinOak_Cosmic_Seed are the costs of the tree pieces in Piece.cs. OdinOak_Seed and
 * sfx_themistiswatchingyou are also setting defaults in Config.cs.
 */
using ItemManager;

namespace NightFeeders.Registration;

public static class Item
{
    /// <summary>
    /// Holding the library handles lets other code reach each item after registration; the
    /// properties stay null until RegisterAll runs.
    /// </summary>
    public static ItemManager.Item ZTroll_Throw_Selririo { get; private set; }
    public static ItemManager.Item ATK_ZT_Leap_Selririo { get; private set; }
    public static ItemManager.Item ATK_Ztaunt_Selririo { get; private set; }
    public static ItemManager.Item ATK_Ztaunt_Selririo2 { get; private set; }

    public static ItemManager.Item ATK_NFBat_Latch_Selririo { get; private set; }
    public static ItemManager.Item ATK_latchswipe { get; private set; }
    public static ItemManager.Item Z_groundslam_Selririo { get; private set; }
    public static ItemManager.Item Z_Taunt_Selririo { get; private set; }
    public static ItemManager.Item Z_TBite_Selririo { get; private set; }
    public static ItemManager.Item Z_TTHrow_Selririo { get; private set; }
    public static ItemManager.Item NFTroll_taunt { get; private set; }

    public static ItemManager.Item ATK_ZBATtaunt_Selririo { get; private set; }
    public static ItemManager.Item ATK_ZBATtaunt_Selririo2 { get; private set; }
    public static ItemManager.Item Crossbow_Silver_Deadeye_Selririo { get; private set; }
    public static ItemManager.Item BoltSilver_Selririo { get; private set; }

    public static ItemManager.Item OdinOak_Seed { get; private set; }
    public static ItemManager.Item OdinOak_Cosmic_Seed { get; private set; }

    public static void RegisterAll(string bundleName)
    {
        RegisterItems(bundleName);
    }

    private static void RegisterItems(string bundleName)
    {
        // Each item is looked up in the bundle's "assets" folder by its prefab name, so the string
        // must match the prefab inside the bundle; the English calls only set localized text and
        // do not affect lookup.
        ZTroll_Throw_Selririo = new ItemManager.Item(bundleName, "ZTroll_Throw_Selririo", "assets");
        ZTroll_Throw_Selririo.Name.English("ZTroll Throw");
        ZTroll_Throw_Selririo.Description.English("Ztrow");

        ATK_ZT_Leap_Selririo = new ItemManager.Item(bundleName, "ATK_ZT_Leap_Selririo", "assets");
        ATK_ZT_Leap_Selririo.Name.English("Troll Leap");
        ATK_ZT_Leap_Selririo.Description.English("TrollLeap");

        ATK_latchswipe = new ItemManager.Item(bundleName, "ATK_latchswipe", "assets");
        ATK_latchswipe.Name.English("Z Latch");
        ATK_latchswipe.Description.English("ZLatch");

        Z_TBite_Selririo = new ItemManager.Item(bundleName, "Z_TBite_Selririo", "assets");
        Z_TBite_Selririo.Name.English("ZTBite");
        Z_TBite_Selririo.Description.English("ZTBite");

        Z_TTHrow_Selririo = new ItemManager.Item(bundleName, "Z_TTHrow_Selririo", "assets");
        Z_TTHrow_Selririo.Name.English("ZTBite");
        Z_TTHrow_Selririo.Description.English("ZTBite");

        Z_groundslam_Selririo = new ItemManager.Item(bundleName, "Z_groundslam_Selririo", "assets");
        Z_groundslam_Selririo.Name.English("ZGround");
        Z_groundslam_Selririo.Description.English("ZGround");

        Z_Taunt_Selririo = new ItemManager.Item(bundleName, "Z_Taunt_Selririo", "assets");
        Z_Taunt_Selririo.Name.English("ZRoar");
        Z_Taunt_Selririo.Description.English("ZRoar");

        ATK_Ztaunt_Selririo = new ItemManager.Item(bundleName, "ATK_Ztaunt_Selririo", "assets");
        ATK_Ztaunt_Selririo.Name.English("Z Taunt");
        ATK_Ztaunt_Selririo.Description.English("ZTaunt");

        ATK_Ztaunt_Selririo2 = new ItemManager.Item(bundleName, "ATK_Ztaunt_Selririo2", "assets");
        ATK_Ztaunt_Selririo2.Name.English("Z Taunt2");
        ATK_Ztaunt_Selririo2.Description.English("ZTaunt2");

        ATK_NFBat_Latch_Selririo = new ItemManager.Item(bundleName, "ATK_NFBat_Latch_Selririo", "assets");
        ATK_NFBat_Latch_Selririo.Name.English("Batattack");
        ATK_NFBat_Latch_Selririo.Description.English("Batattack");
        NFTroll_taunt = new ItemManager.Item(bundleName, "NFTroll_taunt", "assets");
        NFTroll_taunt.Name.English("TrollScream");
        NFTroll_taunt.Description.English("TrollScream");

        ATK_ZBATtaunt_Selririo = new ItemManager.Item(bundleName, "ATK_ZBATtaunt_Selririo", "assets");
        ATK_ZBATtaunt_Selririo.Name.English("BatScream");
        ATK_ZBATtaunt_Selririo.Description.English("BatScream");

        ATK_ZBATtaunt_Selririo2 = new ItemManager.Item(bundleName, "ATK_ZBATtaunt_Selririo2", "assets");
        ATK_ZBATtaunt_Selririo2.Name.English("BatScream2");
        ATK_ZBATtaunt_Selririo2.Description.English("BatScream2");

        // This prefab name is the default of Config.FirstLoginRewardPrefab and the required
        // material of Giant_OakTree_Selririo, so renaming it means updating both string
        // references.
        OdinOak_Seed = new ItemManager.Item(bundleName, "OdinOak_Seed", "assets");
        OdinOak_Seed.Name.English("Odin's Oak Seed");
        OdinOak_Seed.Description.English("A sacred relic infused with ancient Yggdrasil energy. Plant it to summon a towering Great Oak, a living sanctuary that radiates mystical power, shielding you from the Nightfeeders that hunt in the dark.");

        // Consumed by both the cosmic oak piece and the admin-only Tree of Protection in Piece.cs.
        OdinOak_Cosmic_Seed = new ItemManager.Item(bundleName, "OdinOak_Cosmic_Seed", "assets");
        OdinOak_Cosmic_Seed.Name.English("Odin's Cosmic Oak Seed");
        OdinOak_Cosmic_Seed.Description.English("A sacred relic infused with Cosmic Ancient Yggdrasil energy. Plant it to summon a towering Great Oak, a living sanctuary that radiates mystical power, shielding you from the Nightfeeders that hunt in the dark.");

        // The crossbow and bolt get empty English descriptions, so only their names carry text.
        Crossbow_Silver_Deadeye_Selririo = new ItemManager.Item(bundleName, "Crossbow_Silver_Deadeye_Selririo", "assets");
        Crossbow_Silver_Deadeye_Selririo.Name.English("Silver Deadeye Crossbow");
        Crossbow_Silver_Deadeye_Selririo.Description.English("");

        BoltSilver_Selririo = new ItemManager.Item(bundleName, "BoltSilver_Selririo", "assets");
        BoltSilver_Selririo.Name.English("Silver Deadeye Bolt");
        BoltSilver_Selririo.Description.English("");
        // RegisterPrefab registers a non-item prefab from the same bundle folder and nothing is
        // kept from it, so these prefabs are reachable only by name; this first one is the default
        // clip named in Config.FogSFX.
        ItemManager.PrefabManager.RegisterPrefab(
        bundleName, "sfx_themistiswatchingyou",
        "assets");
        // Like the previous registration, each one below is referenced only through its exact
        // string, which must match the prefab name inside the bundle.
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "Zombie_Brute_Projectile_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_zomattackscream_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_zomTscream_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_alert_sfx_idle_zt",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_idle_zt",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_Roar_Tyrant_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "ztyrant_throw_projectile_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "tyrant_spawn_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_nfbat_howl_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_flap_NF_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "Mist_NightfeederFX",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "sfx_nf_idlebat_howl_Selririo2",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "fx_nf_death",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "fx_terrorquito_hit_Selririo",
              "assets");

        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "arbalest_projectile_silver_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "vfx_arbalestsilver_fire_Selririo",
              "assets");
        ItemManager.PrefabManager.RegisterPrefab(
              bundleName, "vfx_arrowhitsilver_Selririo",
              "assets");
    }
}
