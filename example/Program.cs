// The host's part: what BepInEx, Unity and the game do around the plugin.
using System;
using BenchFree;
using BepInEx.Configuration;
using UnityEngine;

Plugin plugin = new Plugin();
// SendMessage stands in for Unity calling the plugin's Awake.
plugin.SendMessage("Awake");
// Binding again after Awake returns the plugin's own entry, so setting Value changes its live
// setting.
plugin.Config.Bind("9 - Debug", "DetailedLog", false, "").Value = true;
plugin.Config.Bind("1 - General", "ToggleKey", new KeyboardShortcut(KeyCode.None), "").Value = new KeyboardShortcut(KeyCode.F8);

CraftingStation workbench = new CraftingStation { m_name = "$piece_workbench" };
CraftingStation forge = new CraftingStation { m_name = "$piece_forge" };
CraftingStation stonecutter = new CraftingStation { m_name = "$piece_stonecutter" };
// Only the stonecutter is in range; the workbench is known but not near, and the forge is neither.
CraftingStation.m_nearStations.Add(stonecutter);
Player player = Player.m_localPlayer = new Player();
player.AddKnownStation(workbench);

Piece wall = new Piece { m_name = "$piece_woodwall", m_craftingStation = workbench };
Piece stoneWall = new Piece { m_name = "$piece_stonewall", m_craftingStation = stonecutter };
Piece anvil = new Piece { m_name = "$piece_anvil", m_craftingStation = forge };
void Build(Piece piece) => Console.WriteLine("build " + piece.m_name + ": " + Answer(player.HaveRequirements(piece, Player.RequirementMode.CanBuild)));
string Answer(bool allowed) => allowed ? "allowed" : "refused";

Build(wall);
// The same wall twice shows that a repeated answer is logged once.
Build(wall);
Build(stoneWall);
// The forge is neither known nor near, so this answer depends on the RequireKnownStation rule.
Build(anvil);
Console.WriteLine("remove " + wall.m_name + ": " + Answer(player.CheckCanRemovePiece(wall)));

Console.WriteLine("press F8");
Input.Down.Add(KeyCode.F8);
// F8 is held for one Update, so the plugin turns off and the last wall build gets the game's own
// answer.
plugin.SendMessage("Update");
Input.Down.Clear();
Build(wall);
