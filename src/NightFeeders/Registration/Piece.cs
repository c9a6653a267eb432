/*
 * Registers three tree build pieces from the asset bundle through PieceManager, each in the Misc
 * category and each built by spending one seed item registered in Item.cs. The two giant trees
 * pass true to RequiredItems.Add so their seed is recovered when the piece is removed. The Tree of
 * Protection passes false and is limited to admins. Only the plain oak tree's prefab is handed to
 * MaterialReplacer for a shader swap.
 */
using PieceManager;
using UnityEngine;

namespace NightFeeders.Registration;

public static class Piece
{
    public static BuildPiece Giant_OakTree_Selririo { get; private set; }
    public static BuildPiece Giant_Cosmic_OakTree_Selririo { get; private set; }
    public static BuildPiece Tree_OfProtection_Selririo { get; private set; }

    public static void RegisterAll(string bundleName)
    {
        RegisterTheMistFeeds(bundleName);
    }

    private static void RegisterTheMistFeeds(string bundleName)
    {
        BuildPiece giantOakTree = new BuildPiece(bundleName, "Giant_OakTree_Selririo", "assets");
        giantOakTree.Name.English("Odin's Oak Tree");
        giantOakTree.Description.English("A Great Mystical Oak, a living sanctuary that radiates mystical power, shielding you from the Nightfeeders that hunt in the dark.");
        giantOakTree.Category.Set(BuildPieceCategory.Misc);
        giantOakTree.RequiredItems.Add("OdinOak_Seed", 1, true);

        BuildPiece giantCosmicOakTree = new BuildPiece(bundleName, "Giant_Cosmic_OakTree_Selririo", "assets");
        giantCosmicOakTree.Name.English("Odin's Cosmic Oak Tree");
        giantCosmicOakTree.Description.English("A Great Mystical Oak, a living sanctuary that radiates mystical power, shielding you from the Nightfeeders that hunt in the dark.");
        giantCosmicOakTree.Category.Set(BuildPieceCategory.Misc);
        giantCosmicOakTree.RequiredItems.Add("OdinOak_Cosmic_Seed", 1, true);

        BuildPiece treeOfProtection = new BuildPiece(bundleName, "Tree_OfProtection_Selririo", "assets");
        treeOfProtection.Name.English("Odin's Tree of Protection");
        treeOfProtection.Description.English("A Mystical Oak, a living sanctuary that radiates mystical power, shielding you from the Nightfeeders that hunt in the dark.");
        treeOfProtection.Category.Set(BuildPieceCategory.Misc);
        treeOfProtection.RequiredItems.Add("OdinOak_Cosmic_Seed", 1, false);
        treeOfProtection.SpecialProperties.AdminOnly = true;

        // The swap to a Unity shader is requested for giantOakTree alone, so the cosmic and
        // protection trees keep their materials as loaded from the bundle.
        MaterialReplacer.RegisterGameObjectForShaderSwap(giantOakTree.Prefab, MaterialReplacer.ShaderType.UseUnityShader);
    }
}
