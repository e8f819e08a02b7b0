// Stand-in for BepInEx: the plugin base class with its settings file and log, the plugin
// attributes (markers only), and a settings file on disk that Bind and Reload read.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public static class Paths
    {
        /// <summary>The folder of the settings files; the host points it where it likes.</summary>
        public static string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "config");
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// This stub drops the version argument, while BepInEx keeps it as the plugin's Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }
        /// <summary>
        /// This stub knows only HardDependency and ignores both arguments. BepInEx also has
        /// SoftDependency and checks dependencies before it loads a plugin.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string source;
        public ManualLogSource(string sourceName) { source = sourceName; }
        /// <summary>
        /// Only three levels exist here, and every line goes to one writer. BepInEx's log source
        /// also has LogDebug, LogMessage and LogFatal, and sends lines to its log listeners.
        /// </summary>
        public void LogInfo(object data) => Write("Info", data);
        public void LogWarning(object data) => Write("Warning", data);
        public void LogError(object data) => Write("Error", data);
        private void Write(string level, object data) => UnityEngine.Debug.Output.WriteLine("[" + level + ": " + source + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
        public string Description { get; internal set; }
        internal abstract string Text { get; }
        internal abstract string DefaultText { get; }
        internal abstract bool Parse(string text);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(T defaultValue) { value = defaultValue; DefaultText = Format(defaultValue); }

        /// <summary>
        /// Read-only in this stub. In BepInEx, Value also has a setter that stores the new value.
        /// </summary>
        public T Value => value;

        internal override string Text => Format(value);
        internal override string DefaultText { get; }
        private static string Format(T v) => v is bool b ? (b ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture);

        internal override bool Parse(string text)
        {
            try
            {
                var converted = typeof(T).IsEnum ? Enum.Parse(typeof(T), text, true) : TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
                value = (T)converted;
                return true;
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogWarning("[Config] " + Section + "." + Key + ": cannot read \"" + text + "\", keeping " + Text);
                return false;
            }
        }
    }

    /// <summary>A settings file of [Section] headers and "Key = Value" lines.</summary>
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        private Dictionary<string, string> values = new Dictionary<string, string>();
        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            Read();
            if (saveOnInit) Save();
        }

        /// <summary>The file's value, or the default, which is then written to the file.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // Binding the same section and key again adds a second entry in this stub, whereas
            // BepInEx returns the entry already bound.
            var entry = new ConfigEntry<T>(defaultValue) { Section = section, Key = key, Description = description };
            entries.Add(entry);
            if (!values.TryGetValue(section + "\n" + key, out var text) || !entry.Parse(text)) Save();
            return entry;
        }

        /// <summary>Reads the file again; every entry takes the value written there.</summary>
        public void Reload()
        {
            Read();
            foreach (var e in entries)
                if (values.TryGetValue(e.Section + "\n" + e.Key, out var text)) e.Parse(text);
        }

        private void Read()
        {
            values = new Dictionary<string, string>();
            if (!File.Exists(ConfigFilePath)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0) values[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>Writes every bound entry, and keeps the file's lines for entries not bound yet.</summary>
        private void Save()
        {
            var text = new StringBuilder();
            var sections = new List<string>();
            var bound = new HashSet<string>();
            foreach (var e in entries)
            {
                if (!sections.Contains(e.Section)) sections.Add(e.Section);
                bound.Add(e.Section + "\n" + e.Key);
            }
            foreach (var k in values.Keys)
                if (!sections.Contains(k.Split('\n')[0])) sections.Add(k.Split('\n')[0]);
            foreach (var section in sections)
            {
                text.Append('[').Append(section).Append("]\n\n");
                foreach (var e in entries)
                {
                    if (e.Section != section) continue;
                    text.Append("## ").Append(e.Description).Append('\n');
                    text.Append("# Default value: ").Append(e.DefaultText).Append('\n');
                    text.Append(e.Key).Append(" = ").Append(e.Text).Append("\n\n");
                }
                foreach (var pair in values)
                    if (pair.Key.Split('\n')[0] == section && !bound.Contains(pair.Key))
                        text.Append(pair.Key.Split('\n')[1]).Append(" = ").Append(pair.Value).Append("\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }
}
