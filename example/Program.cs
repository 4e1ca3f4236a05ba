// The start: does the loader's part (makes the plugin's object and adds EpicGamerPlugin, as
// BepInEx would), runs frames, and plays a one-machine match from typed commands, one per line,
// read from standard input or from a script file named on the command line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using TMPro;
using TordeMex;
using UnboundLib;
using UnboundLib.Utils;
using UnboundLib.Utils.UI;
using UnityEngine;
using UnityEngine.UI;

internal static class Program
{
    /// <summary>
    /// Seconds per simulated frame, so wait 1 runs 50 frames and ShowCard's 50 frames span one
    /// second.
    /// </summary>
    private const float Frame = 0.02f;
    /// <summary>
    /// Labels drawn on the previous frame, which Step compares each new frame against.
    /// </summary>
    private static readonly HashSet<string> onScreen = new HashSet<string>();
    /// <summary>
    /// The options menu that the menu command opened last, kept so that menu N flips a toggle in
    /// the listing already printed, and so that Show can leave its texts out.
    /// </summary>
    private static GameObject menu;

    private static int Main(string[] args)
    {
        Match.Boot();
        var manager = new GameObject("BepInEx_Manager");
        UnityEngine.Object.DontDestroyOnLoad(manager);
        manager.AddComponent<EpicGamerPlugin>();
        // One frame lets the new component run its start-up before the config file and the patched
        // methods are reported.
        Step();
        string cfg = Path.Combine(BepInEx.Paths.ConfigPath, EpicGamerPlugin.ModId + ".cfg");
        // Only lines containing " = " are kept. In the format ConfigFile.Save writes, these are
        // the key = value settings, not section headers, descriptions or blank lines.
        Console.WriteLine($"[Loader] config {cfg}: " + string.Join(", ", File.ReadAllLines(cfg).Where(l => l.Contains(" = "))));
        Console.WriteLine("[Loader] Harmony patched: " + string.Join(", ", HarmonyLib.Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name)));
        Console.WriteLine($"[Loader] {CardManager.cards.Count} cards built, {CardChoice.instance.cards.Length} in the draw pool");

        // With a path argument the commands come from that file, otherwise from standard input;
        // either way the loop ends at end of input or at quit.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try
            {
                // RemoveEmptyEntries stops repeated spaces from making empty words. The line is
                // non-empty after trimming, so w[0] always exists.
                if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) Console.WriteLine("?? unknown command: " + line);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // Only these errors are reported: bad numbers, missing words (indexing past the
                // end of w), and argument errors, which include an unknown player from P and an
                // unknown key name from Enum.Parse. The loop then goes on with the next line; any
                // other exception ends the program.
                Console.WriteLine("?? could not read: " + line + " (" + e.Message + ")");
            }
        }
        return 0;
    }

    /// <summary>
    /// Cases are tried top to bottom and the when guards read w[1]. So map, game, pick and point
    /// with an unrecognised second word fall through to false, and pick followed by a player number
    /// reaches the general pick case.
    /// </summary>
    private static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "map" when w[1] == "box":
                // Arguments are name, x, y, width and height, e.g. map box floor 0 -5 20 1 makes a
                // 20 by 1 piece at (0, -5).
                Match.AddBox(w[2], F(w[3]), F(w[4]), F(w[5]), F(w[6]));
                return true;
            case "map" when w[1] == "ball":
                Match.AddBall(w[2], F(w[3]), F(w[4]), F(w[5]));
                return true;
            case "player":
                // Arguments are team, x and y. Players are numbered in joining order, so the first
                // one added has playerID 0 and is player 1 in every command.
                Player added = Match.AddPlayer(int.Parse(w[1]), F(w[2]), F(w[3]));
                Console.WriteLine($"player {added.playerID + 1} joins team {added.teamID}");
                return true;
            case "lobby":
                Match.Lobby();
                Step();
                return true;
            case "key":
                // The key must be spelled as a KeyCode member, matched case-sensitively, e.g. key
                // Escape.
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                Step();
                return true;
            case "menu":
                return MenuCommand(w);
            case "room":
                return Room(w[1]);
            case "game" when w[1] == "start":
                Match.StartGame();
                Step();
                return true;
            case "draw":
                CardInfo drawn = Match.Draw(P(w[1]));
                Console.WriteLine("drawn: " + (drawn != null ? drawn.cardName : "nothing"));
                return true;
            case "pick" when w[1] == "start":
                Match.PickStart();
                Step();
                return true;
            case "pick" when w[1] == "end":
                Match.PickEnd();
                Step();
                return true;
            case "pick":
                // Everything after the player number is the title, so a title with spaces works:
                // pick 2 A B looks up "A B".
                string title = string.Join(" ", w.Skip(2));
                CardInfo picked = Match.Pick(P(w[1]), title);
                Console.WriteLine(picked != null ? $"player {w[1]} picks {picked.cardName}" : "?? no card named " + title);
                Step();
                return true;
            case "point" when w[1] == "start":
                Match.PointStart();
                Step();
                return true;
            case "point" when w[1] == "end":
                Match.PointEnd();
                Step();
                return true;
            case "aim":
                Player aimer = P(w[1]);
                // The aim point is set in world units and the mouse is moved to its screen
                // position, so both inputs point the same way.
                aimer.data.input.aimPoint = new Vector3(F(w[2]), F(w[3]), 0f);
                Engine.MoveMouse(MainCam.instance.cam.WorldToScreenPoint(aimer.data.input.aimPoint));
                return true;
            case "pad":
                P(w[1]).data.playerActions.Device = w[2] == "on" ? new InControl.InputDevice() : null;
                return true;
            case "move":
                P(w[1]).data.input.move = F(w[2]);
                return true;
            case "jump":
                // jump, shoot and block set a one-shot flag and run one frame, so that frame sees
                // the tap.
                P(w[1]).data.input.tapJump = true;
                Step();
                return true;
            case "hold":
                GeneralInput held = P(w[1]).data.input;
                // Any word but on counts as off. A second word other than jump or shoot makes the
                // command unknown.
                bool on = w[3] == "on";
                if (w[2] == "jump") held.holdJump = on;
                else if (w[2] == "shoot") held.holdShoot = on;
                else return false;
                return true;
            case "shoot":
                P(w[1]).data.input.tapShoot = true;
                Step();
                return true;
            case "block":
                P(w[1]).data.input.tapBlock = true;
                Step();
                return true;
            case "damage":
                Player hurt = P(w[1]);
                // damage 2 30 by 1 hurts player 2 for 30, with player 1 and player 1's gun as the
                // source; without by, both are null. The amount is the length of an upward vector.
                Player by = w.Length > 4 && w[3] == "by" ? P(w[4]) : null;
                hurt.data.healthHandler.CallTakeDamage(Vector2.up * F(w[2]), hurt.transform.position, by?.data.weaponHandler.gun.gameObject, by);
                Console.WriteLine($"player {w[1]} health {hurt.data.health:0.#}");
                Step();
                return true;
            case "wait":
                float seconds = F(w[1]);
                // Only whole frames run, so partial time rounds up: wait 0.05 runs 3 frames. The
                // 1e-4 margin stops float drift in the summed 0.02 steps from adding a 51st frame
                // to wait 1.
                for (float t = 0f; t < seconds - 1e-4f; t += Frame) Step();
                Console.WriteLine($"time {Time.time:0.00} s");
                return true;
            // show card with no title has only two words, so it falls through to the plain show.
            case "show" when w.Length > 2 && w[1] == "card":
                ShowCard(string.Join(" ", w.Skip(2)));
                return true;
            case "show":
                Show();
                return true;
        }
        return false;
    }

    /// <summary>One frame; labels that appear on screen are printed as they appear.</summary>
    private static void Step()
    {
        Engine.Step(Frame);
        // Distinct prints a label drawn twice in one frame only once. Because onScreen is then
        // replaced by this frame's labels, a label that vanishes for a frame and comes back is
        // printed again.
        foreach (string label in GUI.Drawn.Distinct())
            if (!onScreen.Contains(label)) Console.WriteLine("[Screen] " + label.Replace("\n", " | "));
        onScreen.Clear();
        onScreen.UnionWith(GUI.Drawn);
    }

    private static bool MenuCommand(string[] w)
    {
        if (w.Length == 1)
        {
            // menu alone always builds a fresh copy of the first registered menu and drops the old
            // one, so the listing shows the current toggle states.
            if (menu != null) UnityEngine.Object.Destroy(menu);
            menu = Unbound.OpenMenu(Unbound.MenuNames.First());
            int n = 0;
            // Rows with a MenuToggle are numbered from 1 in child order and show their state;
            // other rows print as plain text. Every row is expected to carry a TextMeshProUGUI.
            foreach (Transform child in menu.transform)
            {
                var toggle = child.GetComponent<MenuToggle>();
                string text = child.GetComponent<TextMeshProUGUI>().text;
                Console.WriteLine(toggle != null ? $"  [{++n}] {(toggle.isOn ? "ON " : "OFF")} {text}" : "  " + text);
            }
            return true;
        }
        // menu N reuses the open menu, opening one only if none exists. N counts from 1 over
        // active toggles; 0 or too large a number throws IndexOutOfRangeException, which Main
        // reports.
        if (menu == null) menu = Unbound.OpenMenu(Unbound.MenuNames.First());
        MenuToggle flip = menu.GetComponentsInChildren<MenuToggle>(false)[int.Parse(w[1]) - 1];
        flip.Flip();
        Console.WriteLine($"  {(flip.isOn ? "ON " : "OFF")} {flip.GetComponent<TextMeshProUGUI>().text}");
        return true;
    }

    private static bool Room(string how)
    {
        // host and client both leave offline mode and enter a room, differing only in whether this
        // side is master client, then run Unbound's handshakes. off goes back offline without
        // message or handshakes, and any other word is an unknown command.
        switch (how)
        {
            case "host":
                PhotonNetwork.OfflineMode = false;
                PhotonNetwork.InRoom = true;
                PhotonNetwork.IsMasterClient = true;
                break;
            case "client":
                PhotonNetwork.OfflineMode = false;
                PhotonNetwork.InRoom = true;
                PhotonNetwork.IsMasterClient = false;
                break;
            case "off":
                PhotonNetwork.OfflineMode = true;
                PhotonNetwork.InRoom = false;
                PhotonNetwork.IsMasterClient = true;
                return true;
            default:
                return false;
        }
        Console.WriteLine("joined a room as " + how);
        Unbound.RunHandshakes();
        return true;
    }

    private static void Show()
    {
        // Screen labels come first, then active, non-blank canvas texts. TextMeshPro texts inside
        // a toggle or under the open menu are left out, because the menu command lists them.
        foreach (string label in GUI.Drawn.Distinct()) Console.WriteLine("  screen: " + label.Replace("\n", " | "));
        foreach (Text t in Engine.All<Text>().Where(t => t.isActiveAndEnabled && t.text.Trim().Length > 0))
            Console.WriteLine("  canvas: " + t.text);
        foreach (TextMeshProUGUI t in Engine.All<TextMeshProUGUI>().Where(t => t.isActiveAndEnabled && t.text.Trim().Length > 0 && t.GetComponentInParent<MenuToggle>() == null && (menu == null || !t.transform.IsChildOf(menu.transform))))
            Console.WriteLine("  canvas: " + t.text);
        foreach (Player p in PlayerManager.instance.players)
        {
            CharacterData d = p.data;
            Gun g = d.weaponHandler.gun;
            Vector3 pos = p.transform.position;
            Console.WriteLine($"  player {p.playerID + 1} (team {p.teamID}): {(d.dead ? "DEAD" : "health " + d.health.ToString("0.#") + "/" + d.maxHealth.ToString("0.#"))}"
                + $" at ({pos.x:0.00}, {pos.y:0.00}) velocity {d.playerVel.Velocity}{(d.isGrounded ? " grounded" : " airborne")}");
            Console.WriteLine($"    damage x{g.damage:0.###} fire delay {g.attackSpeed:0.###}s move x{d.stats.movementSpeed:0.###}"
                + $" bullets {g.numberOfProjectiles} bounces {g.reflects} jumps {d.jumps} gravity {p.GetComponent<Gravity>().gravityForce:0.##}"
                + $" block cd {d.block.Cooldown:0.##}s reload x{g.GetComponentInChildren<GunAmmo>().reloadTimeMultiplier:0.##} ammo {g.GetComponentInChildren<GunAmmo>().Ammo}");
            Console.WriteLine("    cards: " + (d.currentCards.Count == 0 ? "none" : string.Join(", ", d.currentCards.Select(c => c.cardName))));
            // Each component from the mod's namespace on the player or its children gets one line.
            foreach (MonoBehaviour mb in p.GetComponents())
                Console.WriteLine("    " + Describe(mb));
        }
        foreach (GameObject piece in MapPieces())
            Console.WriteLine($"  map {piece.name}{(piece.activeSelf ? "" : " (gone)")} at ({piece.transform.position.x:0.00}, {piece.transform.position.y:0.00})");
    }

    private static IEnumerable<GameObject> MapPieces()
    {
        // Only direct children of the map object are listed; pieces nested deeper are not.
        foreach (Transform t in MapManager.instance.currentMap.Map.transform) yield return t.gameObject;
    }

    /// <summary>A plugin component on a player, with its public flags and counts.</summary>
    private static string Describe(MonoBehaviour mb)
    {
        // Only public instance properties declared on the component's own class and typed bool,
        // int or float are read, so fields and inherited properties never appear. For example,
        // Active true and Charge 1.5 give "Name: Active True, Charge 1.5".
        var parts = mb.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
            .Where(pr => pr.PropertyType == typeof(bool) || pr.PropertyType == typeof(int) || pr.PropertyType == typeof(float))
            .Select(pr => pr.Name + " " + Format(pr.GetValue(mb)));
        return mb.GetType().Name + ": " + string.Join(", ", parts);
    }

    /// <summary>
    /// Show calls this as p.GetComponents() with no arguments, which binds to this extension. It
    /// includes inactive children and keeps only types whose namespace starts with TordeMex, so
    /// global-namespace types are skipped.
    /// </summary>
    private static IEnumerable<MonoBehaviour> GetComponents(this Player p) =>
        p.gameObject.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Namespace?.StartsWith("TordeMex") == true);

    /// <summary>
    /// Floats get at most two decimals and a dot in any locale, e.g. 0.333 prints 0.33; bools print
    /// True or False.
    /// </summary>
    private static string Format(object v) => v is float f ? f.ToString("0.##", CultureInfo.InvariantCulture) : v.ToString();

    /// <summary>The card as the game shows it: its art copied under a canvas, run a few frames.</summary>
    private static void ShowCard(string title)
    {
        CardInfo card = CardManager.Find(title);
        if (card == null)
        {
            Console.WriteLine("?? no card named " + title);
            return;
        }
        Console.WriteLine($"{card.cardName} ({card.rarity}, {card.colorTheme}): {card.cardDestription}");
        foreach (CardInfoStat s in card.cardStats) Console.WriteLine($"  {(s.positive ? "+" : "-")} {s.stat}: {s.amount}");
        if (card.cardArt == null)
        {
            Console.WriteLine("  no art");
            return;
        }
        // A Canvas component makes the object's transform a RectTransform, which the next line
        // relies on to size it to 300 by 420.
        var canvas = new GameObject("CardCanvas", typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(300f, 420f);
        GameObject art = UnityEngine.Object.Instantiate(card.cardArt, canvas.transform);
        // One frame lets the copied art build itself before the first snapshot.
        Step();
        Graphic[] parts = art.GetComponentsInChildren<Graphic>(true);
        string[] before = parts.Select(Pose).ToArray();
        for (int i = 0; i < 50; i++) Step();
        parts = art.GetComponentsInChildren<Graphic>(true);
        // Parts are matched by index against the snapshot, so parts beyond the snapshot's count
        // are never counted as moved.
        int moved = parts.Where((g, i) => i < before.Length && Pose(g) != before[i]).Count();
        Console.WriteLine($"  art: {parts.Length} parts built, {moved} moved or changed colour over 1 s");
        UnityEngine.Object.Destroy(canvas);
        Step();
    }

    /// <summary>
    /// Because the formatted text is compared, changes smaller than the printed precision count as
    /// no change. Only the x and z parts of the rotation are included.
    /// </summary>
    private static string Pose(Graphic g) =>
        $"{g.transform.localPosition} {g.transform.localRotation.x:0.000} {g.transform.localRotation.z:0.000} {g.transform.localScale} {g.color}";

    /// <summary>
    /// Commands number players from 1. A number that no player has throws ArgumentException, which
    /// Main reports as unreadable.
    /// </summary>
    private static Player P(string number) => Match.Find(int.Parse(number)) ?? throw new ArgumentException("no player " + number);

    /// <summary>
    /// Invariant culture makes 1.5 parse with a dot whatever the machine's locale.
    /// </summary>
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
