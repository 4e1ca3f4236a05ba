/*
 * Drives whole-match flow through the test host. Each test starts from a fresh match, arms players
 * with named cards and advances simulated time. It then checks what was drawn on screen, player
 * stats, challenge progress and aim. Tests that switch challenges on with
 * ChallengeState.RPC_Sync(true, 0) switch them off again at the end, because every class in the
 * "Plugin" collection runs one at a time against the same plugin state.
 */
using System.Linq;
using InControl;
using TordeMex;
using TordeMex.Challenges;
using TordeMex.Elements;
using UnityEngine;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>The shared parts: game-mode hooks, the death dispatch, the stat reset fix, aim.</summary>
    [Collection("Plugin")]
    public class GameFlowTests
    {
        public GameFlowTests()
        {
            // xUnit builds a new instance for every test, so each test begins from Host.NewMatch
            // rather than from whatever the previous test left.
            Host.NewMatch();
        }

        [Fact]
        public void GameStartClearsTheBannerAndPickHooksFlagThePickPhase()
        {
            ChallengeState.RPC_Sync(true, 0);
            Player[] p = Host.Armed(new[] { "Low Diff" }, (0, -5f), (1, 5f));
            MomentBanner.Show("OLD NEWS", null, Color.white);
            // A kill followed by a point end puts Rampage on screen next to the hand-made banner.
            // Both must be drawn first so that the DoesNotContain checks after StartGame prove the
            // restart cleared them.
            Host.Kill(p[1], p[0]);
            Match.PointEnd();
            Host.Run(0.1f);
            Assert.Contains("OLD NEWS", GUI.Drawn);
            Assert.Contains("Rampage", GUI.Drawn);

            Match.StartGame();
            Host.Run(0.1f);
            Assert.DoesNotContain("OLD NEWS", GUI.Drawn);
            Assert.DoesNotContain("Rampage", GUI.Drawn);
            // The clean point's Low Diff stack ended with the old game.
            Match.Pick(p[0], "Low Diff");
            Match.PointStart();
            Assert.Equal(1f, p[0].data.weaponHandler.gun.damage, 4);

            // PickPhase follows the pick hooks: true after PickStart, false again after PickEnd.
            Match.PickStart();
            Assert.True(ChallengeHud.PickPhase);
            Match.PickEnd();
            Assert.False(ChallengeHud.PickPhase);
            ChallengeState.RPC_Sync(false, 0);
        }

        [Fact]
        public void PointEndClearsPinsAndElementState()
        {
            Player[] p = Host.Armed(new[] { "Gravity Well", "Fire Rounds" }, (0, -5f), (1, 0f));
            // p[0] aims at p[1]'s own spot and presses both block and shoot in the same frame.
            // Block sets off Gravity Well and the shot carries Fire Rounds.
            Host.AimAt(p[0], 0f, 0.5f);
            p[0].data.input.tapBlock = true;
            p[0].data.input.tapShoot = true;
            Host.Run(0.5f);
            Assert.True(GravityPin.IsPinned(p[1].data));
            // A pinned player moves at half speed.
            Assert.Equal(0.5f, p[1].data.stats.movementSpeed, 3);
            // Health keeps falling over the next half second with no further hits, which shows the
            // burn is ticking.
            float burning = p[1].data.health;
            Host.Run(0.5f);
            Assert.True(p[1].data.health < burning);

            // PointEnd must undo both effects: the pin and its slow go, and the burn stops, so
            // health holds still over a full second.
            Match.PointEnd();
            Host.Run(0.1f);
            Assert.False(GravityPin.IsPinned(p[1].data));
            Assert.Equal(1f, p[1].data.stats.movementSpeed, 3);
            float after = p[1].data.health;
            Host.Run(1f);
            Assert.Equal(after, p[1].data.health);
            Host.NoErrors();
        }

        [Fact]
        public void PlayerDiedReachesMomentsChallengesAndElementDeaths()
        {
            ChallengeState.RPC_Sync(true, 0);
            // p[2] stands at x 7, two units from p[1] at x 5, so it is close to the burning
            // corpse.
            Player[] p = Host.Armed(new[] { "Clutch", "Fire Rounds", "Combustion" }, (0, -5f), (1, 5f), (1, 7f));
            // Low health sets up Clutch, and the ignite sets up Combustion when p[1] dies burning.
            p[0].data.health = 20f;
            ElementStatus.For(p[1]).Ignite(p[0], 7f, 3f);
            Host.Run(0.1f);

            // One kill must reach every listener. Clutch heals to 100, Combustion hurts p[2] by at
            // least 15, and both the Rampage and SerialClutcher challenges count it.
            Host.Kill(p[1], p[0]);
            Host.Run(0.1f);

            Assert.Equal(100f, p[0].data.health);
            Assert.True(p[2].data.health <= 85f);
            Assert.Equal(1, p[0].GetComponent<ChallengeTracker>().Progress(ChallengeId.Rampage));
            Assert.Equal(1, p[0].GetComponent<ChallengeTracker>().Progress(ChallengeId.SerialClutcher));
            ChallengeState.RPC_Sync(false, 0);
        }

        [Fact]
        public void ResetStatsPutsJumpsAndGravityBack()
        {
            Player[] p = Host.Floor((0, 0f));
            Host.Run(0.1f);
            Gravity gravity = p[0].GetComponent<Gravity>();
            float start = gravity.gravityForce;
            // Marathon is picked and jumps and gravity are changed by hand first. This way
            // ResetStats has to undo changes from both a card and direct edits.
            Match.Pick(p[0], "Marathon");
            p[0].data.jumps = 3;
            p[0].data.currentJumps = 3;
            gravity.gravityForce = start * 0.5f;

            p[0].data.stats.ResetStats();

            // After the reset, both jump counts are back to 1 and gravity is back to the value
            // read before any change.
            Assert.Equal(1, p[0].data.jumps);
            Assert.Equal(1, p[0].data.currentJumps);
            Assert.Equal(start, gravity.gravityForce);
        }

        [Fact]
        public void AimFollowsTheMouseOrTheStick()
        {
            Player[] p = Host.Floor((0, 2f));
            Engine.MoveMouse(MainCam.instance.cam.WorldToScreenPoint(new Vector3(-7f, 3f, 0f)));
            // With no device assigned, CursorPoint turns the mouse's screen position back into the
            // world point (-7, 3) it came from.
            Vector2 mouse = Aim.CursorPoint(p[0]);
            Assert.Equal(-7f, mouse.x, 3);
            Assert.Equal(3f, mouse.y, 3);

            // Once a device is assigned, the stick direction is used instead of the mouse.
            p[0].data.playerActions.Device = new InputDevice();
            p[0].data.input.aimDirection = new Vector3(0f, 2f, 0f);
            // Both results fit the direction normalised, scaled to 10 and added to (2, 0.5). So
            // (0, 2) gives (2, 10.5), and the tiny (0.05, 0) still reaches a full 10 units: (12,
            // 0.5).
            Assert.Equal(new Vector2(2f, 10.5f), Aim.CursorPoint(p[0]));
            p[0].data.input.aimDirection = new Vector3(0.05f, 0f, 0f);
            Assert.Equal(new Vector2(12f, 0.5f), Aim.CursorPoint(p[0]));
        }
    }
}
