// Stand-in for the game's match flow (global namespace): the host's part of a one-machine match.
// It builds the managers, map and players, and runs the lobby, game start, card picks and points,
// calling the game-mode hooks at each moment as the game mode does.
using System;
using System.Linq;
using UnboundLib.GameModes;
using UnboundLib.Utils;
using UnityEngine;

public static class Match
{
    /// <summary>Makes the game's managers, the camera, an empty map and the open lobby.</summary>
    public static void Boot()
    {
        if (CardChoice.instance == null)
        {
            var cards = new GameObject("CardChoice");
            UnityEngine.Object.DontDestroyOnLoad(cards);
            CardChoice.instance = cards.AddComponent<CardChoice>();
            CardBarHandler.instance = cards.AddComponent<CardBarHandler>();
        }
        CardBarHandler.instance.bars.Clear();
        PlayerManager.instance = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        GameManager.instance = new GameObject("GameManager").AddComponent<GameManager>();
        var cam = new GameObject("MainCamera");
        MainCam.instance = cam.AddComponent<MainCam>();
        MainCam.instance.cam = cam.AddComponent<Camera>();
        var map = new GameObject("Map");
        MapManager.instance = new GameObject("MapManager").AddComponent<MapManager>();
        MapManager.instance.currentMap = new MapWrapper { Map = map.AddComponent<Map>() };
        Lobby();
    }

    /// <summary>The pre-game lobby: the main menu open on character selection.</summary>
    public static void Lobby()
    {
        if (MainMenuHandler.instance == null)
        {
            var menu = new GameObject("MainMenu");
            MainMenuHandler.instance = menu.AddComponent<MainMenuHandler>();
            menu.AddComponent<CharacterSelectionMenu>();
        }
        MainMenuHandler.instance.isOpen = true;
        GameManager.instance.isPlaying = false;
        GameManager.instance.battleOngoing = false;
    }

    public static GameObject AddBox(string name, float x, float y, float w, float h)
    {
        var piece = new GameObject(name);
        piece.transform.SetParent(MapManager.instance.currentMap.Map.transform, false);
        piece.transform.position = new Vector3(x, y, 0f);
        piece.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        var sr = piece.AddComponent<SpriteRenderer>();
        sr.drawMode = SpriteDrawMode.Tiled;
        sr.size = new Vector2(w, h);
        return piece;
    }

    /// <summary>A loose dynamic body (a ball) on the map.</summary>
    public static GameObject AddBall(string name, float x, float y, float r)
    {
        GameObject ball = AddBox(name, x, y, 2f * r, 2f * r);
        ball.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        ball.AddComponent<NetworkPhysicsObject>();
        return ball;
    }

    public static Player AddPlayer(int team, float x, float y)
    {
        int id = PlayerManager.instance.players.Count;
        var go = new GameObject("Player " + (id + 1));
        go.transform.position = new Vector3(x, y, 0f);
        var input = go.AddComponent<GeneralInput>();
        var player = go.AddComponent<Player>();
        var data = go.AddComponent<CharacterData>();
        data.player = player;
        data.input = input;
        player.data = data;
        player.playerID = id;
        player.teamID = team;
        data.view = go.AddComponent<Photon.Pun.PhotonView>();
        data.stats = go.AddComponent<CharacterStatModifiers>();
        data.block = go.AddComponent<Block>();
        data.healthHandler = go.AddComponent<HealthHandler>();
        go.AddComponent<Gravity>();
        data.playerVel = go.AddComponent<PlayerVelocity>();
        go.AddComponent<PlayerJump>();
        data.stunHandler = go.AddComponent<StunHandler>();
        data.weaponHandler = go.AddComponent<WeaponHandler>();
        var gunObject = new GameObject("Gun");
        gunObject.transform.SetParent(go.transform, false);
        Gun gun = gunObject.AddComponent<Gun>();
        gun.player = player;
        var ammo = new GameObject("Ammo");
        ammo.transform.SetParent(gunObject.transform, false);
        ammo.AddComponent<GunAmmo>();
        data.weaponHandler.gun = gun;
        gun.ResetStats();
        data.isPlaying = GameManager.instance.battleOngoing;
        PlayerManager.instance.players.Add(player);
        return player;
    }

    /// <summary>The game starts: the lobby closes, everyone's cards and stats are reset.</summary>
    public static void StartGame()
    {
        MainMenuHandler.instance.isOpen = false;
        GameManager.instance.isPlaying = true;
        foreach (Player p in PlayerManager.instance.players)
        {
            CharacterData d = p.data;
            foreach (CardInfo card in d.currentCards.ToArray())
                card.GetComponent<UnboundLib.Cards.CustomCard>()?.OnRemoveCard(p, d.weaponHandler.gun,
                    d.weaponHandler.gun.GetComponentInChildren<GunAmmo>(), d, d.healthHandler, p.GetComponent<Gravity>(), d.block, d.stats);
            d.stats.ResetStats();
        }
        CardBarHandler.instance.bars.Clear();
        Say("game start");
        GameModeManager.RunHooks(GameModeHooks.HookGameStart);
    }

    public static void PickStart()
    {
        Say("pick start");
        GameModeManager.RunHooks(GameModeHooks.HookPickStart);
    }

    public static void PickEnd()
    {
        CardChoice.instance.IsPicking = false;
        Say("pick end");
        GameModeManager.RunHooks(GameModeHooks.HookPickEnd);
    }

    /// <summary>One card drawn for the player as the game fills its pick row.</summary>
    public static CardInfo Draw(Player player)
    {
        CardInfo card = CardChoice.instance.Draw(player);
        CardChoice.instance.IsPicking = false;
        return card;
    }

    /// <summary>The player picks the named card: it is applied and put on the card bar.</summary>
    public static CardInfo Pick(Player player, string title)
    {
        CardInfo card = CardManager.Find(title);
        if (card == null) return null;
        CardChoice.instance.IsPicking = true;
        CardChoice.instance.pickrID = player.playerID;
        card.GetComponent<ApplyCardStats>().Pick(player);
        CardBarHandler.instance.AddCard(player.playerID, card);
        CardChoice.instance.IsPicking = false;
        return card;
    }

    /// <summary>A point starts: everyone stands up at full health and the battle is on.</summary>
    public static void PointStart()
    {
        foreach (Player p in PlayerManager.instance.players) p.data.healthHandler.Revive();
        GameManager.instance.battleOngoing = true;
        Say("point start");
        GameModeManager.RunHooks(GameModeHooks.HookPointStart);
    }

    public static void PointEnd()
    {
        GameManager.instance.battleOngoing = false;
        Player[] alive = PlayerManager.instance.players.Where(p => !p.data.dead).ToArray();
        Say("point end" + (alive.Select(p => p.teamID).Distinct().Count() == 1 ? ", team " + alive[0].teamID + " wins" : ""));
        GameModeManager.RunHooks(GameModeHooks.HookPointEnd);
        foreach (Player p in PlayerManager.instance.players) p.data.isPlaying = false;
    }

    public static Player Find(int number) => PlayerManager.instance.players.FirstOrDefault(p => p.playerID == number - 1);

    private static void Say(string what) => Console.WriteLine("[Game] " + what);
}
