/*
 * Tests drive the plugin through the stubbed host. One static Plugin is woken once, and the
 * console text from that wake-up is kept for the load test. Every test instance sets a fresh local
 * Player who knows only the workbench, then writes the config values the tests assume. Build asks
 * the CanBuild check, and Toggle holds a key for one Update and returns what was printed. Config,
 * Input.Down and the patches are static, so each test's changes persist until the next constructor
 * rewrites them.
 */
using System;
using System.IO;
using System.Linq;
using BenchFree;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Xunit;

// One class: the tests share the plugin's static state, so they run one after another.
public class PluginTests
{
    // Awake once per run, as patches are process-wide.
    static readonly Plugin plugin = new Plugin();
    /// <summary>
    /// Static initializers run in textual order, so the plugin exists before Awake is sent here.
    /// </summary>
    static readonly string LoadLog = Capture(() => plugin.SendMessage("Awake"));

    static readonly CraftingStation Workbench = new CraftingStation { m_name = "$piece_workbench" };
    static readonly CraftingStation Forge = new CraftingStation { m_name = "$piece_forge" };
    readonly Piece wall = new Piece { m_name = "$piece_woodwall", m_craftingStation = Workbench };
    /// <summary>
    /// The field initializer replaces the static local player for every new test instance, so
    /// nulling it in one test does not reach the next.
    /// </summary>
    readonly Player player = Player.m_localPlayer = new Player();

    public PluginTests()
    {
        // The workbench is known but never put in CraftingStation.m_nearStations, so any allowed
        // wall build comes from the plugin.
        player.AddKnownStation(Workbench);
        Set("1 - General", "Enabled", true);
        Set("2 - Rules", "RequireKnownStation", true);
        Set("2 - Rules", "RemoveAndRepair", true);
        Set("9 - Debug", "DetailedLog", false);
        Set("1 - General", "ToggleKey", new KeyboardShortcut(KeyCode.F8));
    }

    /// <summary>
    /// Bind returns the entry bound first, so when the plugin already bound the key the default is
    /// ignored and the assignment sets the live value.
    /// </summary>
    static void Set<T>(string section, string key, T value) => plugin.Config.Bind(section, key, value, "").Value = value;

    static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Console output is restored in finally even when the action throws, so later tests still
        // write to the real console.
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }

    bool Build(Piece piece, Player who = null) => (who ?? player).HaveRequirements(piece, Player.RequirementMode.CanBuild);

    static string Toggle(KeyCode key)
    {
        Input.Down.Add(key);
        // The key is cleared in finally so it does not stay down for the next Update in another
        // test.
        try { return Capture(() => plugin.SendMessage("Update")); } finally { Input.Down.Clear(); }
    }

    bool Enabled => plugin.Config.Bind("1 - General", "Enabled", true, "").Value;

    [Fact]
    public void LoadLogsAndPatches()
    {
        Assert.Contains("Bench Free 1.0.0 loaded", LoadLog);
        Assert.Equal(3, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void BuildsWithoutStation()
    {
        Assert.True(Build(wall));
        // Lookups outside a check are left alone.
        Assert.Null(CraftingStation.HaveBuildStationInRange(Workbench.m_name));
    }

    [Fact]
    public void RemovesWithoutStation() => Assert.True(player.CheckCanRemovePiece(wall));

    [Fact]
    public void ToggleKeyTurnsOffAndTellsPlayer()
    {
        // Each press flips the setting and prints it, so two presses end back on.
        Assert.Contains("Bench Free: off", Toggle(KeyCode.F8));
        Assert.False(Build(wall));
        Assert.Contains("Bench Free: on", Toggle(KeyCode.F8));
        Assert.True(Enabled);
    }

    [Fact]
    public void DetailedLogOncePerActionAndOnlyWhenOn()
    {
        Assert.Empty(Capture(() => Build(wall)));
        Set("9 - Debug", "DetailedLog", true);
        string log = Capture(() => { Build(wall); Build(wall); player.CheckCanRemovePiece(wall); player.CheckCanRemovePiece(wall); });
        // Splitting on the line gives one more part than its occurrences, so 2 parts means the two
        // identical builds logged it once.
        Assert.Equal(1, log.Split("[build] $piece_woodwall allowed").Length - 1);
        Assert.Equal(1, log.Split("[remove/repair] $piece_woodwall allowed").Length - 1);
    }

    [Fact]
    public void RequireKnownStation()
    {
        Piece anvil = new Piece { m_name = "$piece_anvil", m_craftingStation = Forge };
        // The forge was never added as known, so the anvil is refused until RequireKnownStation is
        // off.
        Assert.False(Build(anvil));
        Set("2 - Rules", "RequireKnownStation", false);
        Assert.True(Build(anvil));
    }

    [Fact]
    public void OtherPlayerLeftAlone()
    {
        Player other = new Player();
        other.AddKnownStation(Workbench);
        // This player knows the workbench but is not m_localPlayer, and no station is near.
        Assert.False(Build(wall, other));
    }

    [Fact]
    public void DisabledGivesNormalAnswer()
    {
        Set("1 - General", "Enabled", false);
        Assert.False(Build(wall));
        // With the plugin off, both checks give the game's own answer, and no station is in range.
        Assert.False(player.CheckCanRemovePiece(wall));
    }

    [Fact]
    public void RemoveAndRepairOffRefusesOnlyRemoving()
    {
        Set("2 - Rules", "RemoveAndRepair", false);
        Assert.False(player.CheckCanRemovePiece(wall));
        Assert.True(Build(wall));
    }

    [Fact]
    public void ToggleKeyNoneNeverToggles()
    {
        Set("1 - General", "ToggleKey", new KeyboardShortcut(KeyCode.None));
        // Holding KeyCode.None must not match a shortcut set to None.
        Toggle(KeyCode.None);
        Assert.True(Enabled);
    }

    [Fact]
    public void ToggleKeyWithoutLocalPlayerTogglesSilently()
    {
        Player.m_localPlayer = null;
        Assert.Empty(Toggle(KeyCode.F8));
        // The setting still flips without a local player; only the message is skipped.
        Assert.False(Enabled);
    }
}
