/*
 * Wraps config entries and custom values so that a value can be assigned locally, either to the
 * live value or into LocalBaseValue.
 */
using System.Linq.Expressions;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;
using UnityEngine;

namespace ServerSync;

[PublicAPI]
internal abstract class OwnConfigEntryBase
{
  public object LocalBaseValue;
  public bool SynchronizedConfig = true;

  public abstract ConfigEntryBase BaseConfig { get; }
}

[PublicAPI]
internal class SyncedConfigEntry<T> : OwnConfigEntryBase
{
  public readonly ConfigEntry<T> SourceConfig;
  public override ConfigEntryBase BaseConfig => SourceConfig;
  public T Value
  {
    get => SourceConfig.Value;
    set => SourceConfig.Value = value;
  }

  public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

  /// <summary>
  /// With no stored local base value the write goes to the underlying config entry. Otherwise only
  /// LocalBaseValue changes.
  /// </summary>
  public void AssignLocalValue(T value)
  {
    if (LocalBaseValue == null)
    {
      Value = value;
    }
    else
    {
      LocalBaseValue = value;
    }
  }
}

[PublicAPI]
internal sealed class CustomSyncedValue<T> : CustomSyncedValueBase
{
  public T Value
  {
    get => (T)BoxedValue!;
    set => BoxedValue = value;
  }

  /// <summary>
  /// The base constructor runs first, and then the initial value is stored through Value.
  /// </summary>
  public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default, int priority = 0) : base(configSync, identifier, typeof(T), priority) => Value = value;

  /// <summary>
  /// Writes the live value when localIsOwner is set, and otherwise keeps the value in
  /// LocalBaseValue.
  /// </summary>
  public void AssignLocalValue(T value)
  {
    if (localIsOwner)
    {
      Value = value;
    }
    else
    {
      LocalBaseValue = value;
    }
  }
}

internal class ConfigurationManagerAttributes
{
  [UsedImplicitly] public bool? ReadOnly = false;
}
