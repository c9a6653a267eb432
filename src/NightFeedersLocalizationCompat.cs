/*
 * Adds a translation entry to the game's Localization object without a known field name. It scans
 * every instance field, public or not, for a writable string-to-string dictionary and writes into
 * it. If none is found or an exception is thrown, a single warning is logged for the whole
 * session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NightFeedersLocalizationCompat
{
    private static readonly BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static bool _warned;
    public static void AddWord(this Localization localization, string token, string value)
    {
        if (localization == null || string.IsNullOrEmpty(token)) return;
        try
        {
            IDictionary<string, string> best = null;
            var bestCount = -1;
            foreach (var field in localization.GetType().GetFields(Flags))
            {
                var dict = field.GetValue(localization) as IDictionary<string, string>;
                if (dict == null) continue;
                if (dict.IsReadOnly) continue;
                // Strict greater-than, so the largest dictionary wins and ties keep the field met
                // first; an empty dictionary still beats the starting value of -1.
                if (dict.Count > bestCount)
                {
                    best = dict;
                    bestCount = dict.Count;
                }
            }
            if (best != null)
            {
                // The leading '$' is stripped, so "$enemy_x" is stored under "enemy_x". A null
                // value is stored as an empty string, and an existing key is overwritten.
                best[token.TrimStart('$')] = value ?? string.Empty;
                return;
            }
            // The flag is shared with the catch block, so only one warning is ever logged,
            // whichever failure comes first.
            if (!_warned)
            {
                _warned = true;
                Debug.LogWarning("[NightFeeders] Could not locate localization dictionary; custom names may be untranslated.");
            }
        }
        catch (Exception exception)
        {
            if (!_warned)
            {
                _warned = true;
                Debug.LogWarning("[NightFeeders] Localization compatibility error: " + exception.Message);
            }
        }
    }
}
