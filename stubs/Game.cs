// Stand-in for the game's own classes: the station checks that the plugin patches, run as the game runs them.
using System;
using System.Collections.Generic;

public class Piece
{
    public string m_name;
    public CraftingStation m_craftingStation;
}

public class CraftingStation
{
    // The stations near the player, filled by the host.
    public static readonly List<CraftingStation> m_nearStations = new List<CraftingStation>();
    public string m_name;

    public static CraftingStation HaveBuildStationInRange(string name) => m_nearStations.Find(s => s.m_name == name);
}

public class MessageHud
{
    public enum MessageType { TopLeft }
}

public class Player
{
    public enum RequirementMode { CanBuild }

    public static Player m_localPlayer;
    private readonly Dictionary<string, int> m_knownStations = new Dictionary<string, int>();

    public void AddKnownStation(CraftingStation station) { m_knownStations[station.m_name] = 1; }

    public bool HaveRequirements(Piece piece, RequirementMode mode) => StationNear(piece);

    // Run when the hammer removes or repairs a piece.
    public bool CheckCanRemovePiece(Piece piece) => StationNear(piece);

    private static bool StationNear(Piece piece) =>
        piece.m_craftingStation == null || CraftingStation.HaveBuildStationInRange(piece.m_craftingStation.m_name) != null;

    public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine("[HUD] " + msg);
}
