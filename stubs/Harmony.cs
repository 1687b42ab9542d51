// Stand-in for the one Harmony member the catalog calls that Lib.Harmony 2.4.3 lacks; the rest is the real package.
namespace HarmonyLib { public static class HarmonyUnpatchSelf {
 /// <summary>
 /// Removes only this instance's patches, handing on to UnpatchAll with its ID.
 /// </summary>
 public static void UnpatchSelf(this Harmony harmony)=>harmony.UnpatchAll(harmony.Id);
}}
