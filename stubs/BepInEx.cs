// Stand-in for the BepInEx 5 mod loader: only what the plugin calls, for the example and tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string Name;
        /// <summary>
        /// Only the name is kept; BepInEx's attribute also stores the GUID and the version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.Name = Name; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new ConfigFile();
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Entries live only in memory and descriptions are dropped, whereas BepInEx's ConfigFile
    /// writes bound entries to its .cfg file.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), object> _entries = new Dictionary<(string, string), object>();

        // Binding a section and key again returns the entry bound first.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (!_entries.TryGetValue((section, key), out object entry))
                _entries[(section, key)] = entry = new ConfigEntry<T> { Value = defaultValue };
            return (ConfigEntry<T>)entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public struct KeyboardShortcut
    {
        public KeyCode MainKey { get; }
        public KeyboardShortcut(KeyCode mainKey) { MainKey = mainKey; }
        public bool IsDown() => Input.GetKeyDown(MainKey);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;
        public ManualLogSource(string sourceName) { _sourceName = sourceName; }
        public void LogInfo(object data) => Console.WriteLine("[Info   :" + _sourceName + "] " + data);
    }
}
