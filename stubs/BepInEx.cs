// Small working replacement for BepInEx 5, the plug-in loader: the attributes, BaseUnityPlugin with
// its Logger and Config, a config file that is really read and written, and a console log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Only GUID and Name are kept; the Version argument is dropped here, unlike BepInEx, whose
    /// attribute also exposes it as a parsed Version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID; this.Name = Name;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
        }
    }

    public static class Paths
    {
        // The folder of the plug-ins' config files, under the current folder unless set.
        public static string ConfigPath = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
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

        public void LogInfo(object data)    { Log("Info", data); }
        public void LogWarning(object data) { Log("Warning", data); }
        public void LogError(object data)   { Log("Error", data); }

        private void Log(string level, object data)
        {
            Console.WriteLine($"[{level,-7}:{sourceName}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        private T value;

        public event EventHandler SettingChanged;

        internal ConfigEntry(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }

        /// <summary>
        /// Only a main key is held here; BepInEx's KeyboardShortcut also carries modifier keys,
        /// which must be held for IsDown to be true and which its text form lists after the main
        /// key.
        /// </summary>
        public KeyboardShortcut(KeyCode mainKey)
        {
            MainKey = mainKey;
        }

        // True in the frame the key went down.
        public bool IsDown()
        {
            return Input.GetKeyDown(MainKey);
        }

        public override string ToString()
        {
            return MainKey.ToString();
        }
    }

    public class ConfigFile
    {
        private readonly string path;
        // "Section.Key" to the value's text, as read from the file.
        private readonly Dictionary<string, string> fileValues = new Dictionary<string, string>();
        private readonly List<(string Section, string Key, string Description, object Entry, Func<object> Value)> entries =
            new List<(string, string, string, object, Func<object>)>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && line.Contains('='))
                {
                    int eq = line.IndexOf('=');
                    fileValues[section + "." + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        // The same key always gives the same entry; its value comes from the file, else the default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            foreach (var bound in entries)
                if (bound.Section == section && bound.Key == key) return (ConfigEntry<T>)bound.Entry;

            var entry = new ConfigEntry<T>(defaultValue);
            if (fileValues.TryGetValue(section + "." + key, out string text)) entry.Value = Parse<T>(text);
            entry.SettingChanged += (_, __) => Save();
            entries.Add((section, key, description, entry, () => entry.Value));
            Save();
            return entry;
        }

        private static T Parse<T>(string text)
        {
            if (typeof(T) == typeof(KeyboardShortcut))
                return (T)(object)new KeyboardShortcut(Enum.Parse<KeyCode>(text, true));
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        // Writes every bound entry with its description, so that a user can edit the file.
        private void Save()
        {
            // BepInEx also writes each setting's type and default value as comment lines; this
            // stub writes only the description and the current value.
            var text = new StringBuilder();
            foreach (var group in entries.GroupBy(e => e.Section))
            {
                text.AppendLine($"[{group.Key}]").AppendLine();
                foreach (var e in group)
                    text.AppendLine($"## {e.Description}").AppendLine($"{e.Key} = {e.Value()}").AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, text.ToString());
        }
    }
}
