// Stand-in for the BepInEx plug-in loader (BepInEx.dll): the config file. Bind reads the value saved
// in the file, else takes the default, keeps each value within its description's acceptable values,
// and saves the file with sections, descriptions and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        /// <summary>
        /// The tags are dropped here; BepInEx keeps them on the description's Tags.
        /// </summary>
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T minValue, maxValue;

        public AcceptableValueRange(T minValue, T maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        // A value below the range takes its minimum, one above it its maximum.
        public override object Clamp(object value) =>
            minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; }
        public string Key { get; }
        public ConfigDescription Description { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }
        internal ConfigFile ConfigFile;

        protected ConfigEntryBase(ConfigFile file, string section, string key, object defaultValue, ConfigDescription description)
        {
            ConfigFile = file;
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }

        internal string GetSerializedValue() => BoxedValue switch
        {
            Color c => string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(f => ((int)Math.Round(f * 255f)).ToString("X2"))),
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            object o => o.ToString(),
            _ => ""
        };

        internal void SetSerializedValue(string text)
        {
            Type type = DefaultValue.GetType();
            if (type == typeof(Color))
            {
                float C(int i) => Convert.ToInt32(text.Substring(i * 2, 2), 16) / 255f;
                BoxedValue = new Color(C(0), C(1), C(2), C(3));
            }
            else BoxedValue = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description)
            : base(file, section, key, defaultValue, description) => value = defaultValue;

        public T Value
        {
            get => value;
            set
            {
                // Every set saves the file, even when the value is unchanged, and no
                // SettingChanged event is raised. BepInEx instead returns early on an equal value
                // and raises that event on a change.
                this.value = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
                ConfigFile.Save();
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> saved = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            path = configPath;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains('='))
                {
                    int eq = line.IndexOf('=');
                    saved[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>
        /// Binding the same section and key a second time adds another entry, so the file lists
        /// that key twice; BepInEx hands back the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
            entries.Add(entry);
            if (saved.TryGetValue((section, key), out string text))
            {
                // Only a FormatException is swallowed here. BepInEx catches any error from an
                // unreadable saved value, logs a warning and keeps the default.
                try { entry.SetSerializedValue(text); }
                catch (FormatException) { }
            }
            Save();
            return entry;
        }

        public void Save()
        {
            var file = new StringBuilder();
            foreach (IGrouping<string, ConfigEntryBase> section in entries.OrderBy(e => e.Section, StringComparer.Ordinal).GroupBy(e => e.Section))
            {
                file.AppendLine($"[{section.Key}]").AppendLine();
                foreach (ConfigEntryBase entry in section.OrderBy(e => e.Key, StringComparer.Ordinal))
                {
                    file.AppendLine($"## {entry.Description.Description}");
                    file.AppendLine($"# Setting type: {entry.DefaultValue.GetType().Name}");
                    file.AppendLine($"{entry.Key} = {entry.GetSerializedValue()}").AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, file.ToString());
        }
    }
}
