/*
 * Plain configuration holders that a caller fills in to describe a build piece: the crafting
 * stations it needs, extension links to stations, resource costs, its build menu category and the
 * tools that can place it. Each Set or Add call appends to a public list or set, or overwrites a
 * field. None of these types check their input.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using JetBrains.Annotations;
using PieceManager;
using UnityEngine;

namespace PieceManager
{
    /// <summary>
    /// An attribute that carries one string, kept in a public read-only field.
    /// </summary>
    public class InternalName : Attribute
    {
        public readonly string internalName;

        public InternalName(string internalName)
        {
            this.internalName = internalName;
        }
    }

    [PublicAPI]
    public class ExtensionList
    {
        public readonly List<ExtensionConfig> ExtensionStations = new();
        /// <summary>
        /// Each call appends another entry, so calling it twice with the same table gives two
        /// entries. The distance defaults to 5.
        /// </summary>
        public void Set(CraftingTable table, int maxStationDistance = 5)
        {
            ExtensionStations.Add(new ExtensionConfig { Table = table, maxStationDistance = maxStationDistance });
        }

        public void Set(string customTable, int maxStationDistance = 5)
        {
            // A custom station is stored as the Custom table with its name in the custom field.
            ExtensionStations.Add(new ExtensionConfig { Table = CraftingTable.Custom, custom = customTable, maxStationDistance = maxStationDistance });
        }
    }

    [PublicAPI]
    public class CraftingStationList
    {
        public readonly List<CraftingStationConfig> Stations = new();

        public void Set(CraftingTable table)
        {
            Stations.Add(new CraftingStationConfig() { Table = table });
        }

        public void Set(string customTable)
        {
            Stations.Add(new CraftingStationConfig() { Table = CraftingTable.Custom, custom = customTable });
        }
    }

    [PublicAPI]
    public class RequiredResourcesList
    {
        /// <summary>
        /// Entries are appended in call order, and a repeated item name is not merged.
        /// </summary>
        public readonly List<Requirement> Requirements = new();

        public void Add(string item, int amount, bool recover)
        {
            Requirements.Add(new Requirement() { itemName = item, amount = amount, recover = recover });
        }
    }

    [PublicAPI]
    public class BuildingPieceCategory
    {
        public BuildPieceCategory Category;
        public void Set(BuildPieceCategory category)
        {
            Category = category;
        }

        /// <summary>
        /// Sets the category to Custom and keeps the given name in custom. The other overload
        /// leaves custom unchanged.
        /// </summary>
        public void Set(string customCategory)
        {
            Category = BuildPieceCategory.Custom;
            custom = customCategory;
        }

        public string custom = "";
    }

    [PublicAPI]
    public class PieceTool
    {
        /// <summary>
        /// A HashSet, so adding the same tool name twice keeps one entry.
        /// </summary>
        public readonly HashSet<string> Tools = new();
        public void Add(string tool)
        {
            Tools.Add(tool);
        }
    }
}
