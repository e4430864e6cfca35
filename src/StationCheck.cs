/*
 * Lets the local player build, and optionally remove or repair, when the piece's own crafting
 * station is not in range. Prefixes on HaveRequirements and CheckCanRemovePiece store the piece
 * and the mode in shared static fields, and finalizers clear the piece when each check ends. The
 * postfix on HaveBuildStationInRange reads that state to replace a null result with the piece's
 * station. Outside those checks _piece is null, so other calls keep their original answer.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace BenchFree
{
    // HaveRequirements and CheckCanRemovePiece are patched to know which piece is being checked.
    [HarmonyPatch]
    internal static class StationCheck
    {
        /// <summary>
        /// Keys combine the action and the piece name, so each piece is logged at most once per
        /// action.
        /// </summary>
        private static readonly HashSet<string> Logged = new HashSet<string>();

        private static Piece _piece;
        private static bool _removing;

        /// <summary>
        /// If the field is not found, KnowsStation returns false, and with RequireKnownStation on
        /// nothing is allowed.
        /// </summary>
        private static readonly FieldInfo KnownStationsField = AccessTools.Field(typeof(Player), "m_knownStations");

        // m_knownStations is all station names the player built or stood next to.
        private static bool KnowsStation(Player p, string name)
        {
            Dictionary<string, int> knownStations = KnownStationsField != null ? KnownStationsField.GetValue(p) as Dictionary<string, int> : null;
            return knownStations != null && knownStations.ContainsKey(name);
        }

        [HarmonyPrefix, HarmonyPatch(typeof(Player), nameof(Player.HaveRequirements), new[] { typeof(Piece), typeof(Player.RequirementMode) })]
        private static void BuildCheck(Player __instance, Piece piece)
        {
            // Checks for other players leave _piece null, so InRange changes nothing for them.
            _piece = __instance == Player.m_localPlayer ? piece : null;
            _removing = false;
        }

        /// <summary>
        /// A finalizer runs even when the original throws, so a stale piece cannot leak into later
        /// range queries.
        /// </summary>
        [HarmonyFinalizer, HarmonyPatch(typeof(Player), nameof(Player.HaveRequirements), new[] { typeof(Piece), typeof(Player.RequirementMode) })]
        private static void BuildCheckDone() { _piece = null; }

        [HarmonyPrefix, HarmonyPatch(typeof(Player), "CheckCanRemovePiece")]
        private static void RemoveCheck(Player __instance, Piece piece)
        {
            _piece = __instance == Player.m_localPlayer ? piece : null;
            _removing = true;
        }

        [HarmonyFinalizer, HarmonyPatch(typeof(Player), "CheckCanRemovePiece")]
        private static void RemoveCheckDone() { _piece = null; }

        // Do not care who asks, changing the answer is enough.
        [HarmonyPostfix, HarmonyPatch(typeof(CraftingStation), nameof(CraftingStation.HaveBuildStationInRange))]
        private static void InRange(string name, ref CraftingStation __result)
        {
            // A station that is actually in range is kept; only a null answer is overridden.
            if (__result != null || _piece == null || !Plugin.Enabled.Value) return;
            CraftingStation station = _piece.m_craftingStation;
            // Only the query for this piece's own station is answered, so a query for any other
            // station name keeps its null.
            if (station == null || station.m_name != name) return;
            if (_removing && !Plugin.RemoveAndRepair.Value) return;

            Player player = Player.m_localPlayer;
            if (Plugin.RequireKnownStation.Value)
            {
                if (player == null || !KnowsStation(player, name)) return;
            }

            __result = station;
            if (Plugin.DetailedLog.Value && Logged.Add((_removing ? "remove " : "build ") + _piece.m_name))
                Plugin.Log.LogInfo("[" + (_removing ? "remove/repair" : "build") + "] " + _piece.m_name + " allowed without " + name + " nearby");
        }
    }
}
