// Stand-in for the game Valheim (assembly_valheim): characters, the player, monster AI and
// inventories. Global namespace, all members public, as in a publicized DLL.
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Faction { Players, ForestMonsters, Boss }

    public string m_name = "";
    public Faction m_faction = Faction.ForestMonsters;
    public bool m_dead;
    public ZNetView m_nview;

    public void Awake() => m_nview = GetComponent<ZNetView>();
    public bool IsDead() => m_dead;
    public virtual bool IsPlayer() => false;
    public bool IsOwner() => m_nview.IsOwner();
}

public class Humanoid : Character
{
    public Inventory m_inventory = new Inventory();
    public Inventory GetInventory() => m_inventory;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public long m_playerID;

    public override bool IsPlayer() => true;
    public long GetPlayerID() => m_playerID;
    public Heightmap.Biome GetCurrentBiome() => WorldGenerator.instance.GetBiome(transform.position);
    public void Message(MessageHud.MessageType type, string msg) => MessageHud.instance.ShowMessage(type, msg);
    public void OnSpawned() { }
}

public class Inventory
{
    public int m_width = 8, m_height = 4;
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public bool AddItem(ItemDrop.ItemData item)
    {
        // Each item takes one slot here with no stacking or grid position; the game's inventory
        // merges stacks and places items on its grid.
        if (m_inventory.Count >= m_width * m_height) return false;
        m_inventory.Add(item);
        return true;
    }
}

public class StaticTarget : MonoBehaviour { }

public class MonsterAI : MonoBehaviour
{
    public Character m_targetCreature;
    public StaticTarget m_targetStatic;
    public float m_viewRange = 50f;
    public bool m_alerted;
    public bool m_moving;

    public void FixedUpdate() => UpdateAI(Time.fixedDeltaTime);

    // Hunts the local player once it is within view range.
    public bool UpdateAI(float dt)
    {
        Player player = Player.m_localPlayer;
        if (player == null || Vector3.Distance(player.transform.position, transform.position) > m_viewRange) return false;
        m_targetCreature = player;
        m_moving = true;
        SetAlerted(true);
        return true;
    }

    public void SetAlerted(bool alert) => m_alerted = alert;
    public void StopMoving() => m_moving = false;
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new List<Drop>();

    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1, m_amountMax = 1;
        public float m_chance = 1f;
    }
}
