// Stand-in for HarmonyX's Harmony.UnpatchSelf (BepInEx ships HarmonyX): hands on to Lib.Harmony.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
