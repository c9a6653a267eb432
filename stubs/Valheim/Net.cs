// Stand-in for the game Valheim (assembly_valheim): the network layer on one machine, which is host,
// admin and owner of every object. Global namespace, all members public, as in a publicized DLL.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ZNet's clock counts seconds, advanced by frame time or set directly. ZNetScene indexes its
/// prefab list by name hash in Awake, and drops a view's ZDO before destroying the object. Each
/// woken ZNetView gets a new ZDO, numbered from one shared counter, that stores longs by key.
/// </summary>
public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public double m_netTime;
    public bool m_isDedicated;
    public bool m_isAdmin = true;

    public void Awake() => instance = this;
    public void Update() => m_netTime += Time.deltaTime;
    public double GetTimeSeconds() => m_netTime;
    public DateTime GetTime() => new DateTime((long)(m_netTime * 10000000.0));
    public void SetNetTime(double time) => m_netTime = time;
    public bool IsDedicated() => m_isDedicated;
    public bool LocalPlayerIsAdminOrHost() => m_isAdmin;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    public Dictionary<int, GameObject> m_namedPrefabs = new Dictionary<int, GameObject>();

    public void Awake()
    {
        instance = this;
        foreach (GameObject prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public GameObject GetPrefab(string name) => m_namedPrefabs.TryGetValue(name.GetStableHashCode(), out GameObject prefab) ? prefab : null;

    public void Destroy(GameObject go)
    {
        ZNetView view = go.GetComponent<ZNetView>();
        if (view != null) view.m_zdo = null;
        UnityEngine.Object.Destroy(go);
    }
}

// A prefab never wakes, so it has no ZDO; a live instance gets one in Awake.
public class ZNetView : MonoBehaviour
{
    private static uint s_nextID;
    public ZDO m_zdo;

    public void Awake() => m_zdo = new ZDO { m_uid = new ZDOID(1L, ++s_nextID) };
    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => IsValid();
    public void Destroy() => ZNetScene.instance.Destroy(gameObject);
}

public readonly record struct ZDOID(long UserID, uint ID);

public class ZDO
{
    public ZDOID m_uid;
    public Dictionary<string, long> m_longs = new Dictionary<string, long>();
    public long GetLong(string name, long defaultValue = 0L) => m_longs.TryGetValue(name, out long value) ? value : defaultValue;
    public void Set(string name, long value) => m_longs[name] = value;
}

public record struct Vector2i(int x, int y)
{
    public static Vector2i zero => default;
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject)
    {
        string name = gameObject.name;
        int clone = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return clone < 0 ? name : name.Substring(0, clone);
    }
}

public static class StringExtensionMethods
{
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash = 5381;
            foreach (char c in str) hash = hash * 33 ^ c;
            return hash;
        }
    }
}
