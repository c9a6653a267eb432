/*
 * Decides whether now is an invasion night. The event must be enabled, it must be night, and the
 * world day must be a positive multiple of the configured interval. The day is read by reflection
 * through whichever of three EnvMan day methods exists and returns a value. Logging is
 * deduplicated through static fields: one line per change of the enabled state, one warning per
 * run of unreadable days, and one schedule line per new day.
 */
using System;
using System.Reflection;
using HarmonyLib;

namespace NightFeeders.Core;

internal static class NightFeederSchedule
{
    /// <summary>
    /// Looked up once. A method that is not found leaves its field null, and that source is
    /// skipped.
    /// </summary>
    private static readonly MethodInfo CurrentDay =
        AccessTools.Method(typeof(EnvMan), "GetCurrentDay", Type.EmptyTypes);
    private static readonly MethodInfo DayWithoutArgs =
        AccessTools.Method(typeof(EnvMan), "GetDay", Type.EmptyTypes);
    private static readonly MethodInfo DayWithTime =
        AccessTools.Method(typeof(EnvMan), "GetDay", new[] { typeof(double) });

    private static int _lastLoggedDay = int.MinValue;
    private static bool _warnedDayUnavailable;
    private static bool? _lastEnabledState;

    internal static bool IsEventNight()
    {
        bool enabled = NightFeeders.Registration.Config.EventEnabled != null &&
                       NightFeeders.Registration.Config.EventEnabled.Value;
        // The comparison is against a nullable, so the first call always logs.
        if (_lastEnabledState != enabled)
        {
            _lastEnabledState = enabled;
            NightFeedersPlugin.NightFeedersLogger.LogInfo(enabled
                ? "NightFeeder scheduled events ENABLED."
                : "NightFeeder scheduled events DISABLED.");
        }

        if (!enabled) return false;
        if (EnvMan.instance == null || ZNet.instance == null || EnvMan.IsDay()) return false;
        if (!TryGetWorldDay(out int day))
        {
            if (!_warnedDayUnavailable)
            {
                _warnedDayUnavailable = true;
                NightFeedersPlugin.NightFeedersLogger.LogWarning(
                    "Unable to read Valheim's world day. NightFeeder invasions are disabled until the world day is available.");
            }
            return false;
        }

        // Clearing the flag lets a later failure warn again.
        _warnedDayUnavailable = false;
        // The interval falls back to 5 when the entry is missing and is clamped to at least 1.
        // With 5, days 5, 10 and 15 are invasion nights and day 12 is not.
        int interval = Math.Max(1, NightFeeders.Registration.Config.EventIntervalDays != null
            ? NightFeeders.Registration.Config.EventIntervalDays.Value
            : 5);
        bool active = day > 0 && day % interval == 0;
        if (day != _lastLoggedDay)
        {
            _lastLoggedDay = day;
            NightFeedersPlugin.NightFeedersLogger.LogInfo("NightFeeder schedule: " +
                                      $"world day {day}, " +
                                      $"interval {interval}, " +
                                      $"invasion night: {active}.");
        }
        return active;
    }

    private static bool TryGetWorldDay(out int day)
    {
        day = 0;
        try
        {
            object value = null;
            // Sources are tried in order, and each later one is used only if the earlier one
            // returned null.
            if (CurrentDay != null)
            {
                value = CurrentDay.Invoke(EnvMan.instance, null);
            }
            if (value == null && DayWithoutArgs != null)
            {
                value = DayWithoutArgs.Invoke(EnvMan.instance, null);
            }
            if (value == null && DayWithTime != null)
            {
                value = DayWithTime.Invoke(EnvMan.instance, new object[] { ZNet.instance.GetTimeSeconds() });
            }
            if (value == null) return false;
            day = Convert.ToInt32(value);
            return day > 0;
        }
        catch (Exception)
        {
            // Any reflection or conversion exception counts as an unreadable day, the same as a
            // day of zero or less.
            return false;
        }
    }
}
