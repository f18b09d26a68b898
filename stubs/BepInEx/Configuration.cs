// Stand-in for BepInEx's configuration: a config file of sections and "key = value" lines, read once when it is
// opened and written again with every bound entry, its description and range as comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> fileValues = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            string section = "";
            foreach (string line in File.Exists(configPath) ? File.ReadAllLines(configPath) : new string[0])
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    section = text.Substring(1, text.Length - 2);
                }
                else if (!text.StartsWith("#") && equals > 0)
                {
                    fileValues[(section, text.Substring(0, equals).Trim())] = text.Substring(equals + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>The entry takes the file's value for the key when it has one that parses, else the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Binding a section and key a second time makes a new entry here and writes the key
            // twice, whereas BepInEx hands back the entry already bound.
            var entry = new ConfigEntry<T>(section, key, defaultValue, configDescription);
            // The file's text is converted with Convert.ChangeType rather than BepInEx's TOML
            // converters, so an enum name that BepInEx would read throws here and leaves the
            // default.
            if (fileValues.TryGetValue((section, key), out string text))
            {
                try
                {
                    entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    // A value that does not parse leaves the default.
                }
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            var text = new StringBuilder();
            foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(e => e.Section))
            {
                text.Append($"[{section.Key}]\n");
                foreach (ConfigEntryBase entry in section)
                {
                    text.Append($"\n## {entry.Description.Description}\n# Default value: {Invariant(entry.DefaultValue)}\n");
                    if (entry.Description.AcceptableValues != null)
                    {
                        text.Append($"# {entry.Description.AcceptableValues.ToDescriptionString()}\n");
                    }
                    text.Append($"{entry.Key} = {Invariant(entry.BoxedValue)}\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }

        internal static string Invariant(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description;
            AcceptableValues = acceptableValues;
            Tags = tags;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(string section, string key, object defaultValue, ConfigDescription description)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
            Description = description;
        }

        public string Section { get; }
        public string Key { get; }
        public object DefaultValue { get; }
        public ConfigDescription Description { get; }
        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        public ConfigEntry(string section, string key, T defaultValue, ConfigDescription description)
            : base(section, key, defaultValue, description)
        {
            Value = defaultValue;
        }

        /// <summary>A value outside the entry's acceptable values is clamped into them.</summary>
        public T Value
        {
            get => value;
            // No SettingChanged event is raised when the value is set, unlike BepInEx.
            set => this.value = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
        }

        public override object BoxedValue => Value;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);

        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// A minimum that is not below the maximum is accepted here, while BepInEx throws an
        /// ArgumentException for it.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

        public override string ToDescriptionString() =>
            $"Acceptable value range: From {ConfigFile.Invariant(MinValue)} to {ConfigFile.Invariant(MaxValue)}";
    }
}
