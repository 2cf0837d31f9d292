/*
 * Identity constants used for the plugin attribute, the Harmony id and the load log.
 */
namespace SidewaysGuns
{
    internal static class PluginInfo
    {
        public const string PLUGIN_GUID = "com.raldator.howtofish.sidewaysguns";
        public const string PLUGIN_NAME = "Sideways Guns";
        public const string PLUGIN_VERSION = "1.1.0";
    }
}
