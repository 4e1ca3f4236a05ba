using System;
using System.IO;
using System.Linq;
using Photon.Pun;
using TordeMex;
using UnityEngine;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>
    /// The loader's part, shared by every test: the plugin is loaded once per run (it and Harmony
    /// are process-wide), and each test gets an empty scene with a fresh match.
    /// </summary>
    internal static class Host
    {
        public const float Frame = 0.02f;
        public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "egm-tests-" + Guid.NewGuid().ToString("N"));
        private static bool loaded;
        private static StringWriter output;

        /// <summary>Whether this test's log (the plugin's and the game's lines) holds the text.</summary>
        public static bool Logged(string text) => output.ToString().Contains(text);

        public static string ConfigFile => Path.Combine(ConfigFolder, EpicGamerPlugin.ModId + ".cfg");

        public static void NewMatch()
        {
            if (!loaded)
            {
                loaded = true;
                BepInEx.Paths.ConfigPath = ConfigFolder;
                Match.Boot();
                var manager = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(manager);
                manager.AddComponent<EpicGamerPlugin>();
                Engine.Step(Frame);
            }
            output = new StringWriter();
            Console.SetOut(output);
            PhotonNetwork.OfflineMode = true;
            PhotonNetwork.InRoom = false;
            PhotonNetwork.IsMasterClient = true;
            Engine.ResetScene();
            // Challenges are off unless a test turns them on.
            TordeMex.Challenges.ChallengeState.RPC_Sync(false, 0);
            // The banner queue is process-wide: each test starts with an empty screen.
            MomentBanner.Clear();
            Match.Boot();
            Engine.Step(Frame);
        }

        public static void Run(float seconds) => Engine.Run(seconds, Frame);

        /// <summary>A floor from x -30 to 30 with its top at y 0, and players standing on it.</summary>
        public static Player[] Floor(params (int team, float x)[] players)
        {
            Match.AddBox("Floor", 0f, -1f, 60f, 2f);
            return players.Select(p => Match.AddPlayer(p.team, p.x, 0.5f)).ToArray();
        }

        /// <summary>The game started on a floor; player 1 holds the cards; the point on.</summary>
        public static Player[] Armed(string[] cards, params (int team, float x)[] players)
        {
            Player[] p = Floor(players);
            Match.StartGame();
            foreach (string card in cards) Match.Pick(p[0], card);
            Match.PointStart();
            Run(0.1f);
            return p;
        }

        public static void Kill(Player victim, Player by)
        {
            victim.data.healthHandler.CallTakeDamage(Vector2.up * (victim.data.health + 1f), victim.transform.position,
                by?.data.weaponHandler.gun.gameObject, by);
        }

        public static void NoErrors() => Assert.Empty(Engine.Errors);

        /// <summary>The player aims (and the mouse points) at a world point.</summary>
        public static void AimAt(Player p, float x, float y)
        {
            p.data.input.aimPoint = new Vector3(x, y, 0f);
            Engine.MoveMouse(MainCam.instance.cam.WorldToScreenPoint(new Vector3(x, y, 0f)));
        }

        /// <summary>One shot at a point (after any reload), and the time for the bullet to land.</summary>
        public static void Shoot(Player p, float x, float y)
        {
            while (p.data.weaponHandler.gun.isReloading) Run(Frame);
            AimAt(p, x, y);
            p.data.input.tapShoot = true;
            Run(0.4f);
        }

        public static void Block(Player p)
        {
            p.data.input.tapBlock = true;
            Run(Frame * 2);
        }

        public static bool OnScreen(string text) => GUI.Drawn.Contains(text);
    }

    /// <summary>Every test runs in the one collection: the plugin is process-wide.</summary>
    [CollectionDefinition("Plugin", DisableParallelization = true)]
    public class PluginCollection
    {
    }
}
