// Stand-in for the game's managers and world (global namespace): the player list and deaths,
// the game's playing flags, the main camera, the lobby menus, the map with its pieces and the
// networked loose bodies.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public static PlayerManager instance;

    public List<Player> players = new List<Player>();

    public int TeamsAlive() => players.Where(p => !p.data.dead).Select(p => p.teamID).Distinct().Count();

    internal void Died(Player player) => PlayerDied(player);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PlayerDied(Player player)
    {
        System.Console.WriteLine($"[Game] player {player.playerID + 1} died");
    }
}

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public bool isPlaying;
    public bool battleOngoing;
}

public class MainCam : MonoBehaviour
{
    public static MainCam instance;

    public Camera cam;
}

public class MainMenuHandler : MonoBehaviour
{
    public static MainMenuHandler instance;

    public bool isOpen;
}

public class CharacterSelectionMenu : MonoBehaviour
{
}

public class Map : MonoBehaviour
{
}

public class MapWrapper
{
    public Map Map;
}

public class MapManager : MonoBehaviour
{
    public static MapManager instance;

    public MapWrapper currentMap;
}

/// <summary>A loose body on the map whose motion the game sends over the network.</summary>
public class NetworkPhysicsObject : MonoBehaviour
{
}
