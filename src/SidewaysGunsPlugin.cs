/*
 * BepInEx entry point that holds the state the patches read. Awake sets Instance, restores Enabled
 * from PlayerPrefs (on by default), binds RollAngle, then applies every Harmony patch in the
 * assembly. OnDestroy removes those patches. SetEnabled is called by the settings toggle and saves
 * the flag straight away.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace SidewaysGuns
{
    [BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    public class SidewaysGunsPlugin : BaseUnityPlugin
    {
        public static bool Enabled { get; private set; } = true;
        // PlayerPrefs key for the in-game settings toggle.
        public const string EnabledPrefKey = "SidewaysGuns";
        public static SidewaysGunsPlugin Instance { get; private set; }

        internal ConfigEntry<float> RollAngle;
        private Harmony _harmony;

        private void Awake()
        {
            Instance = this;
            // Any stored value other than 1 reads as disabled.
            Enabled = PlayerPrefs.GetInt(EnabledPrefKey, 1) == 1;
            RollAngle = Config.Bind(
                "General",
                "RollAngle",
                90f,
                "Degrees to roll held guns sideways. 90 = fully sideways, -90 = tilted the other way.");
            _harmony = new Harmony(PluginInfo.PLUGIN_GUID);
            // Patches are applied last, so the postfixes find Instance and RollAngle already set.
            _harmony.PatchAll();
            Logger.LogInfo($"Loaded {PluginInfo.PLUGIN_NAME} v{PluginInfo.PLUGIN_VERSION}");
        }

        private void OnDestroy()
        {
            _harmony?.UnpatchSelf();
            _harmony = null;
        }

        public static void SetEnabled(bool value)
        {
            Enabled = value;
            PlayerPrefs.SetInt(EnabledPrefKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
