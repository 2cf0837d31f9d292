// Stand-in for BepInEx: the plugin attribute, BaseUnityPlugin, its config file and logger.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and Version are dropped here, while BepInEx's attribute keeps all three.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => this.GUID = GUID;
        public string GUID { get; }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public Configuration.ConfigFile Config { get; }
        protected Logging.ManualLogSource Logger { get; } = new();

        protected BaseUnityPlugin() => Config = new(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public void LogInfo(object data) => Console.WriteLine(data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigFile(string path)
    {
        // Reads "key = value" under [section]; where it is missing, writes it there with its description and default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            List<string> lines = File.Exists(path) ? [.. File.ReadAllLines(path)] : [];
            string current = null;
            foreach (var line in lines.Select(l => l.Trim()).Where(l => !l.StartsWith('#')))
            {
                if (line.StartsWith('[')) current = line.Trim('[', ']');
                else if (current == section && line.Split('=', 2) is [var k, var v] && k.Trim() == key)
                    return new() { Value = (T)Convert.ChangeType(v.Trim(), typeof(T), CultureInfo.InvariantCulture) };
            }
            int at = lines.IndexOf($"[{section}]");
            if (at < 0) lines.Add($"[{section}]");
            // Only a description line is written here, while BepInEx's file also has a header and
            // a type line and a default-value line for each setting.
            lines.InsertRange(at < 0 ? lines.Count : at + 1, new[] { "", $"## {description}", $"{key} = {Convert.ToString(defaultValue, CultureInfo.InvariantCulture)}" });
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return new() { Value = defaultValue };
        }
    }
}
