// Replacement for the ServerSync library's ConfigSync, compiled into the plug-in: the half that
// src/ServerSync/ServerSync.cs needs. This machine is its own server, so local values stand.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync;

internal class ConfigSync
{
    public readonly string Name;
    public string DisplayName;
    public string CurrentVersion;
    public string MinimumRequiredVersion;
    public bool IsSourceOfTruth = true;
    public readonly List<OwnConfigEntryBase> Entries = new();
    public readonly List<CustomSyncedValueBase> CustomValues = new();

    public ConfigSync(string name) => Name = name;

    public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
    {
        var synced = new SyncedConfigEntry<T>(configEntry);
        Entries.Add(synced);
        return synced;
    }
}

internal abstract class CustomSyncedValueBase
{
    public object LocalBaseValue;
    public object BoxedValue;
    protected bool localIsOwner;

    protected CustomSyncedValueBase(ConfigSync configSync, string identifier, Type type, int priority)
    {
        localIsOwner = configSync.IsSourceOfTruth;
        configSync.CustomValues.Add(this);
    }
}
