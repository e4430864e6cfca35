/*
 * Loads the mod under BepInEx: Awake binds the settings that StationCheck reads through static
 * fields, then applies the Harmony patches. Update polls the optional shortcut each frame to flip
 * Enabled while playing, and Debug writes to the log only while DetailedLog is on.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace BenchFree
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "dalvolin.BenchFree";
        public const string NAME = "Bench Free";
        public const string VERSION = "1.0.0";

        /// <summary>
        /// Set in Awake before patching, so the patches and Debug can log through it.
        /// </summary>
        internal static ManualLogSource Log;

        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<KeyboardShortcut> ToggleKey;
        internal static ConfigEntry<bool> RequireKnownStation;
        internal static ConfigEntry<bool> RemoveAndRepair;

        internal static ConfigEntry<bool> DetailedLog;

        private void Awake()
        {
            Log = Logger;

            Enabled = Config.Bind("1 - General", "Enabled", true,
                "Build without the crafting station (workbench, forge, stonecutter...) nearby.");
            ToggleKey = Config.Bind("1 - General", "ToggleKey", new KeyboardShortcut(KeyCode.None),
                "Optional key that turns the mod on and off in game. None = no key.");

            RequireKnownStation = Config.Bind("2 - Rules", "RequireKnownStation", true,
                "Only for stations you already know (you have built or stood next to one). Off = every piece in the hammer menu can be built anywhere.");
            RemoveAndRepair = Config.Bind("2 - Rules", "RemoveAndRepair", true,
                "Also remove and repair pieces without their station nearby.");

            DetailedLog = Config.Bind("9 - Debug", "DetailedLog", false, "Writes details to the BepInEx log.");

            // Patching comes after the binds because the patch code reads these entries and would
            // find them null otherwise; PatchAll applies every [HarmonyPatch] class in this
            // assembly.
            new Harmony(GUID).PatchAll(typeof(Plugin).Assembly);
            Log.LogInfo(NAME + " " + VERSION + " loaded");
        }

        private void Update()
        {
            // A MainKey of None turns the shortcut off, so with the default value nothing is ever
            // toggled.
            if (ToggleKey.Value.MainKey != KeyCode.None && ToggleKey.Value.IsDown())
            {
                // Writing Value changes the config entry itself, so InRange sees the new state on
                // its next call.
                Enabled.Value = !Enabled.Value;
                Player player = Player.m_localPlayer;
                if (player != null)
                    player.Message(MessageHud.MessageType.TopLeft, "Bench Free: " + (Enabled.Value ? "on" : "off"));
            }
        }

        internal static void Debug(string msg)
        {
            if (DetailedLog.Value) Log.LogInfo(msg);
        }
    }
}
