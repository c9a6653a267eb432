/*
 * Gives each local player one configured item the first time they are seen, and remembers this in
 * a text file named after their player ID under the BepInEx config folder. CheckAndRewardPlayer
 * checks an in-memory set first and then the file. The file and the set entry are written only
 * after GiveReward reports success, so a failed delivery is retried on the next check.
 * ClearSession empties the set, so the files are consulted again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace NightFeeders.Core
{
    public static class FirstLoginReward
    {
        private static readonly string BaseFolder = Path.Combine(BepInEx.Paths.ConfigPath, "TheMistFeeds");
        private static readonly string TrackingFolder = Path.Combine(BaseFolder, "Players");
        
        /// <summary>
        /// Holds player IDs already settled this session, so repeat calls skip file access.
        /// </summary>
        private static readonly HashSet<string> ProcessedThisSession = new HashSet<string>();

        public static void Initialize()
        {
            Directory.CreateDirectory(TrackingFolder);
        }

        public static void CheckAndRewardPlayer(Player player)
        {
            // Only the client that owns the player object handles its reward.
            if (player == null || !player.IsOwner()) return;

            string playerID = GetPlayerID(player);
            if (string.IsNullOrEmpty(playerID)) return;

            if (ProcessedThisSession.Contains(playerID))
                return;

            string trackingFile = Path.Combine(TrackingFolder, $"{playerID}.txt");

            if (File.Exists(trackingFile))
            {
                // An existing record marks the player as done without giving the reward again.
                ProcessedThisSession.Add(playerID);
                return;
            }

            if (GiveReward(player))
            {
                CreateTrackingFile(trackingFile, playerID);
                ProcessedThisSession.Add(playerID);
            }
        }

        private static bool GiveReward(Player player)
        {
            string rewardName = NightFeeders.Registration.Config.FirstLoginRewardPrefab?.Value;
            if (string.IsNullOrWhiteSpace(rewardName)) return false;

            // The name is looked up as an item first, then as any scene prefab. Either way it must
            // carry ItemDrop data to be given.
            GameObject rewardPrefab = ObjectDB.instance?.GetItemPrefab(rewardName);
            if (rewardPrefab == null) rewardPrefab = ZNetScene.instance?.GetPrefab(rewardName);

            if (rewardPrefab == null)
            {
                NightFeedersPlugin.NightFeedersLogger.LogWarning($"First Login Reward: Prefab '{rewardName}' not found.");
                return false;
            }

            ItemDrop itemDrop = rewardPrefab.GetComponent<ItemDrop>();
            if (itemDrop == null || itemDrop.m_itemData == null) return false;

            ItemDrop.ItemData itemData = itemDrop.m_itemData.Clone();
            // Exactly one unit is given, whatever stack size the prefab holds.
            itemData.m_stack = 1;

            if (player.GetInventory().AddItem(itemData))
            {
                player.Message(MessageHud.MessageType.Center, $"Welcome! You received: {itemData.m_shared.m_name}");
                NightFeedersPlugin.NightFeedersLogger.LogInfo($"First Login Reward delivered: {rewardName}");
                return true;
            }

            // With a full inventory the item is dropped one unit ahead of and one unit above the
            // player, and this still counts as delivered.
            Vector3 dropPosition = player.transform.position + player.transform.forward * 1f + Vector3.up;
            ItemDrop drop = ItemDrop.DropItem(itemData, 1, dropPosition, Quaternion.identity);
            if (drop == null) return false;

            player.Message(MessageHud.MessageType.Center, $"Welcome! Your reward was dropped nearby: {itemData.m_shared.m_name}");
            return true;
        }

        private static void CreateTrackingFile(string filePath, string playerID)
        {
            try
            {
                // Creating the folder again lets the write succeed even if it was removed after
                // Initialize.
                Directory.CreateDirectory(TrackingFolder);

                string trackingContent =
                    "Steam ID: " + playerID + "\n" +
                    $"First Login: {DateTime.Now:yyyy-MM-dd HH:mm:ss}\n" +
                    $"Server Time: {ZNet.instance?.GetTimeSeconds() ?? 0}\n";
                File.WriteAllText(filePath, trackingContent);
            }
            catch (Exception ex)
            {
                // A failed write is only logged. The caller still adds the player to the set, so
                // the reward is not repeated this session but can be after ClearSession or a
                // restart.
                NightFeedersPlugin.NightFeedersLogger.LogError($"Failed saving first-login reward record: {ex}");
            }
        }

        /// <summary>
        /// Returns the game's player ID as text.
        /// </summary>
        private static string GetPlayerID(Player player)
        {
            try
            {
                long playerID = player.GetPlayerID();
                // Zero or negative IDs, or an exception, give empty text, which the caller treats
                // as no player.
                return playerID > 0 ? playerID.ToString() : string.Empty;
            }
            catch { }

            return string.Empty;
        }

        public static void ClearSession()
        {
            ProcessedThisSession.Clear();
        }
    }
}
