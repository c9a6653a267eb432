/*
 * Suppresses a few known Unity log messages by patching BepInEx's internal Unity log handler with
 * a prefix that returns false for them. Initialize patches at most once per process; if the
 * handler type or method cannot be found, nothing is patched and all messages pass.
 */
using System;
using System.Reflection;
using HarmonyLib;

namespace NightFeeders.Patches;

public static class LogFilter
{
    private static bool _initialized;

    public static void Initialize()
    {
        if (_initialized) return;
        _initialized = true;
        var harmony = new Harmony("NightFeeders.LogFilter");
        Type unityLogSource = Type.GetType("BepInEx.Logging.UnityLogSource, BepInEx");
        if (unityLogSource != null)
        {
            MethodInfo target = unityLogSource.GetMethod(
                "OnUnityLogMessageReceived", BindingFlags.Static | BindingFlags.NonPublic);
            if (target != null)
            {
                harmony.Patch(
                    original: target,
                    prefix: new HarmonyMethod(typeof(LogFilter), nameof(FilterUnityLogMessage)));
            }
        }
    }

    /// <summary>
    /// Returning false makes Harmony skip the original handler, so the message is never logged.
    /// Null or empty messages always pass.
    /// </summary>
    private static bool FilterUnityLogMessage(string message)
    {
        if (string.IsNullOrEmpty(message)) return true;
        if (message.Contains("Failed to find expected binary shader data")) return false;
        if (message.Contains("Attempting to set time on an audio source that has a resource assigned that is not a clip is ignored")) return false;
        if (message.Contains("RuntimeNavMeshBuilder: Source mesh") && message.Contains("is skipped because it does not allow read access")) return false;
        // Both fragments must appear in one message for it to be dropped.
        if (message.Contains("Renderer") && message.Contains("is registered with more than one LODGroup")) return false;
        return true;
    }
}
