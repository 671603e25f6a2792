// Stand-in for the BepInEx plug-in loader (BepInEx, Configuration, Logging, Bootstrap): plug-in base class,
// logger, .cfg config file and the loaded plug-in list. Not the loader; the host program does the loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public string GUID;
        public string Name;
        public string Version;

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }
    }

    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            SoftDependency = 2
        }

        /// <summary>
        /// The GUID and flags are dropped here, whereas BepInEx keeps them on the attribute and
        /// uses them to order plug-ins and check dependencies.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags)
        {
        }
    }

    public static class Paths
    {
        public static string ConfigPath = Path.Combine("BepInEx", "config");
    }

    /// <summary>
    /// Empty here, unlike BepInEx's PluginInfo, which holds the plug-in's metadata and instance;
    /// only a key's presence in PluginInfos carries meaning.
    /// </summary>
    public sealed class PluginInfo
    {
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected ManualLogSource Logger;
        public ConfigFile Config;

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly Dictionary<string, PluginInfo> PluginInfos = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name)
        {
            _name = name;
        }

        public void LogInfo(object data)
        {
            // Writes straight to the console, whereas BepInEx passes log events to its registered
            // listeners.
            Console.WriteLine($"[Info : {_name}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public string Section;
        public string Key;
        public string Description;

        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigFile file;
        internal T value;

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                file.Save();
            }
        }

        public override object BoxedValue => value;
    }

    public sealed class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _saved = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path))
            {
                return;
            }
            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (equals > 0 && !line.StartsWith("#"))
                {
                    _saved[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, file = this, value = defaultValue };
            if (_saved.TryGetValue(section + "." + key, out string text))
            {
                entry.value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), text) : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
            }
            _entries.Add(entry);
            Save();
            return entry;
        }

        internal void Save()
        {
            StringBuilder sb = new StringBuilder();
            string section = null;
            foreach (ConfigEntryBase entry in _entries)
            {
                if (entry.Section != section)
                {
                    section = entry.Section;
                    sb.Append($"[{section}]\n\n");
                }
                sb.Append($"## {entry.Description}\n{entry.Key} = {Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture)}\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllText(_path, sb.ToString());
        }
    }
}
