// Stand-in for the BepInEx plugin loader (BepInEx, BepInEx.Configuration, BepInEx.Logging): the
// plugin base with its Logger and Config, a config file bound by section and key that is saved to
// and read back from a .cfg text file, and the plugin attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>Where the loader keeps plugin config files; the host names the folder.</summary>
    public static class Paths
    {
        /// <summary>
        /// This path can be set here and defaults to BepInEx/config under the working directory; in
        /// BepInEx it is read-only and set by the loader.
        /// </summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            // A plugin without BepInPlugin falls back to its type name here, whereas BepInEx
            // refuses to create it.
            Logger = new ManualLogSource(info?.Name ?? GetType().Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, (info?.GUID ?? GetType().Name) + ".cfg"));
        }

        public ManualLogSource Logger { get; }

        public ConfigFile Config { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
            this.ProcessName = ProcessName;
        }

        public string ProcessName { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>Settings bound by section and key, saved to a .cfg file on every bind and change.</summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<string, string> loaded = new Dictionary<string, string>();
        private readonly List<IEntry> entries = new List<IEntry>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (line.Length > 0 && !line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    loaded[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // Binding the same section and key again adds a second entry here, while BepInEx
            // returns the entry already bound.
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            if (loaded.TryGetValue(section + "." + key, out string text))
                entry.Load((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
            entries.Add(entry);
            Save();
            return entry;
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (var group in entries.GroupBy(e => e.Section))
            {
                lines.Add("[" + group.Key + "]");
                lines.Add("");
                foreach (IEntry e in group)
                {
                    lines.Add("## " + e.Description);
                    lines.Add("# Default value: " + e.DefaultText);
                    lines.Add(e.Key + " = " + e.ValueText);
                    lines.Add("");
                }
            }
            File.WriteAllLines(path, lines);
        }

        internal interface IEntry
        {
            string Section { get; }
            string Key { get; }
            string Description { get; }
            string DefaultText { get; }
            string ValueText { get; }
        }
    }

    public sealed class ConfigEntry<T> : ConfigFile.IEntry
    {
        private readonly ConfigFile file;
        private readonly T defaultValue;
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, string description)
        {
            this.file = file;
            Section = section;
            Key = key;
            Description = description;
            this.defaultValue = defaultValue;
            value = defaultValue;
        }

        public string Section { get; }
        public string Key { get; }
        public string Description { get; }
        public string DefaultText => Text(defaultValue);
        public string ValueText => Text(value);

        public T Value
        {
            get => value;
            set
            {
                this.value = value;
                file.Save();
            }
        }

        internal void Load(T loadedValue) => value = loadedValue;

        /// <summary>
        /// Every value is lower-cased here, strings included, unlike BepInEx, which writes strings
        /// as they are.
        /// </summary>
        private static string Text(T v) => Convert.ToString(v, CultureInfo.InvariantCulture).ToLowerInvariant();
    }
}
