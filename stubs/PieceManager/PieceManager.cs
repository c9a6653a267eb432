// Replacement for the PieceManager library, compiled into the plug-in: the half that
// src/PieceManager/PieceManagerVendor.cs needs. Build pieces from the plug-in's asset bundle join
// the Hammer's piece table as the game starts, with their category and the costs found in ObjectDB;
// an admin-only piece joins for an admin alone.
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace PieceManager;

public enum BuildPieceCategory { Misc = 0, Custom = 99 }

public enum CraftingTable { None, Custom }

public class ExtensionConfig
{
    public CraftingTable Table;
    public int maxStationDistance;
    public string custom;
}

public class CraftingStationConfig
{
    public CraftingTable Table;
    public string custom;
}

public class Requirement
{
    public string itemName = "";
    public int amount = 1;
    public bool recover;
}

public class SpecialProperties
{
    public bool AdminOnly;
}

public class BuildPiece
{
    private static readonly List<BuildPiece> pieces = new();
    public readonly GameObject Prefab;
    public readonly ItemManager.LocalizeKey Name;
    public readonly ItemManager.LocalizeKey Description;
    public readonly BuildingPieceCategory Category = new();
    public readonly RequiredResourcesList RequiredItems = new();
    public SpecialProperties SpecialProperties = new();

    public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
    {
        Prefab = ItemManager.PrefabManager.RegisterPrefab(assetBundleFileName, prefabName, folderName);
        Name = new ItemManager.LocalizeKey("$piece_" + prefabName.ToLowerInvariant());
        Description = new ItemManager.LocalizeKey(Name.Key + "_description");
        Piece piece = Prefab != null ? Prefab.GetComponent<Piece>() : null;
        if (piece == null) return;
        piece.m_name = Name.Key;
        piece.m_description = Description.Key;
        pieces.Add(this);
    }

    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
    private static class AddToHammer
    {
        private static void Postfix(ObjectDB __instance)
        {
            PieceTable hammer = __instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
            foreach (BuildPiece buildPiece in pieces)
            {
                if (buildPiece.SpecialProperties.AdminOnly && !ZNet.instance.LocalPlayerIsAdminOrHost()) continue;
                Piece piece = buildPiece.Prefab.GetComponent<Piece>();
                piece.m_category = (Piece.PieceCategory)buildPiece.Category.Category;
                piece.m_resources = buildPiece.RequiredItems.Requirements.Select(r => new Piece.Requirement
                {
                    m_resItem = __instance.GetItemPrefab(r.itemName)?.GetComponent<ItemDrop>(),
                    m_amount = r.amount,
                    m_recover = r.recover
                }).ToArray();
                hammer.m_pieces.Add(buildPiece.Prefab);
            }
        }
    }
}

public static class MaterialReplacer
{
    public enum ShaderType { UseUnityShader }

    private static readonly List<GameObject> swapped = new();

    /// <summary>
    /// The shader type is not stored. Every registered object gets the same-name shader swap below,
    /// which the library applies only for UseUnityShader.
    /// </summary>
    public static void RegisterGameObjectForShaderSwap(GameObject gameObject, ShaderType shaderType) => swapped.Add(gameObject);

    // As the game starts, each material takes the engine's shader of the same name.
    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.Awake))]
    private static class SwapShaders
    {
        private static void Postfix()
        {
            foreach (Renderer renderer in swapped.SelectMany(g => g.GetComponentsInChildren<Renderer>(true)))
                foreach (Material material in renderer.sharedMaterials)
                    material.shader = Shader.Find(material.shader.name) ?? material.shader;
        }
    }
}
