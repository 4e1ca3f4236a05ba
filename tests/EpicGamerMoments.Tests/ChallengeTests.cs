/*
 * Tests the challenge system end to end through the Host, Match, Unbound and NetworkingManager
 * helpers. It covers ChallengeState settings and their config file, the menu toggles, the F6 lobby
 * label, per-player ChallengeTracker progress from shots, blocks, kills and points, the HUD drawn
 * through GUI, and the reward cards. Every test begins with a fresh match. Game turns challenges
 * on before the players are placed and the game starts, because trackers are attached when the
 * game starts. It then applies the picks and opens a point.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using Photon.Pun;
using TMPro;
using TordeMex;
using TordeMex.Challenges;
using UnboundLib;
using UnboundLib.Utils.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>Challenge settings, menu, lobby toggle, progress, HUD, rewards and their effects.</summary>
    [Collection("Plugin")]
    public class ChallengeTests
    {
        public ChallengeTests()
        {
            Host.NewMatch();
        }

        /// <summary>Challenges on, the game started with these players, then the cards, then a point.</summary>
        private static Player[] Game((int team, float x)[] players, params (int player, string card)[] picks)
        {
            // The second argument is a mask with one bit set for each challenge id that is
            // switched off, as the settings test shows, so 0 leaves every challenge active.
            ChallengeState.RPC_Sync(true, 0);
            Player[] p = Host.Floor(players);
            Match.StartGame();
            foreach (var pick in picks) Match.Pick(p[pick.player], pick.card);
            Match.PointStart();
            // The tenth of a second lets the point-start handlers run before the test acts.
            Host.Run(0.1f);
            return p;
        }

        /// <summary>
        /// This throws if the player has no tracker, which is the case for players that are not
        /// local.
        /// </summary>
        private static int Progress(Player p, ChallengeId id) => p.GetComponent<ChallengeTracker>().Progress(id);

        [Fact]
        public void SettingsAreReadSavedAndChangedOnlyByTheHost()
        {
            // The test uses its own config file so that the shared Host.ConfigFile is left alone.
            // The finally block points ChallengeState back at the shared file even when an
            // assertion fails.
            string path = Path.Combine(Host.ConfigFolder, "settings-test.cfg");
            File.WriteAllLines(path, new[] { "[Challenges]", "Enabled = true", "Untouchable = false" });
            try
            {
                ChallengeState.Init(new ConfigFile(path));
                Assert.True(ChallengeState.Enabled);
                // IsActive reads the locked-in set. Untouchable is off because the file says so,
                // and Rampage is absent from the file, so it keeps its default of on.
                ChallengeState.LockInForGame();
                Assert.False(ChallengeState.IsActive(ChallengeId.Untouchable));
                Assert.True(ChallengeState.IsActive(ChallengeId.Rampage));

                // Toggle writes the flipped value to the file, and re-reading the file shows that
                // it persisted.
                ChallengeState.Toggle();
                Assert.Contains("Enabled = false", File.ReadAllLines(path));
                ChallengeState.Init(new ConfigFile(path));
                Assert.False(ChallengeState.Enabled);

                // As a client that is not the master in an online room, Toggle changes nothing and
                // sends nothing, even after the handshakes run. The stale entry is removed first
                // so that an earlier send cannot satisfy the assertion.
                PhotonNetwork.OfflineMode = false;
                PhotonNetwork.InRoom = true;
                PhotonNetwork.IsMasterClient = false;
                NetworkingManager.Sent.Remove("ChallengeState.RPC_Sync");
                ChallengeState.Toggle();
                Unbound.RunHandshakes();
                Assert.False(ChallengeState.Enabled);
                Assert.False(NetworkingManager.Sent.ContainsKey("ChallengeState.RPC_Sync"));

                // Once this client is master, the handshake sends the current state: enabled
                // false, and the mask with only the Untouchable bit set, which is the one
                // challenge off in the file.
                PhotonNetwork.IsMasterClient = true;
                Unbound.RunHandshakes();
                Assert.Equal(new object[] { false, 1 << (int)ChallengeId.Untouchable }, NetworkingManager.Sent["ChallengeState.RPC_Sync"]);
            }
            finally
            {
                ChallengeState.Init(new ConfigFile(Host.ConfigFile));
            }
        }

        [Fact]
        public void MenuListsTheTogglesAndSavesAFlip()
        {
            GameObject menu = Unbound.OpenMenu(EpicGamerPlugin.ModName);
            string[] texts = menu.GetComponentsInChildren<TextMeshProUGUI>(false).Select(t => t.text).ToArray();
            Assert.Equal("VALTEMEX'S EPIC GAMER MOMENTS", texts[0]);
            MenuToggle[] toggles = menu.GetComponentsInChildren<MenuToggle>(false);
            // Toggle 0 is the master switch, since flipping it changes ChallengeState.Enabled, and
            // toggle 7 is Rampage.
            Assert.Equal(19, toggles.Length);
            Assert.StartsWith("RAMPAGE", toggles[7].GetComponent<TextMeshProUGUI>().text);

            // Each flip is saved straight away. The two later flips undo the first two, so the
            // shared file ends with its defaults again: Rampage true and Enabled false.
            toggles[7].Flip();
            Assert.Contains("Rampage = false", File.ReadAllLines(Host.ConfigFile));
            toggles[0].Flip();
            Assert.True(ChallengeState.Enabled);
            Assert.Contains("Enabled = true", File.ReadAllLines(Host.ConfigFile));
            toggles[7].Flip();
            toggles[0].Flip();
            Assert.Contains("Rampage = true", File.ReadAllLines(Host.ConfigFile));
            Assert.Contains("Enabled = false", File.ReadAllLines(Host.ConfigFile));
        }

        [Fact]
        public void LobbyToggleShowsInTheLobbyAndF6FlipsIt()
        {
            // A single player placed before any game starts counts as the lobby. The 0.3 s waits
            // let the label redraw after each change.
            Host.Floor((0, 0f));
            Host.Run(0.3f);
            string[] Texts() => Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text).ToArray();
            Assert.Contains("CHALLENGES: OFF", Texts());
            Assert.Contains("PRESS F6 TO TOGGLE", Texts());

            Engine.PressKey(KeyCode.F6);
            Host.Run(0.3f);
            Assert.Contains("CHALLENGES: ON", Texts());
            Engine.PressKey(KeyCode.F6);
            Host.Run(0.3f);
            Assert.Contains("CHALLENGES: OFF", Texts());

            // Once the game has started, the lobby label is no longer shown.
            Match.StartGame();
            Host.Run(0.3f);
            Assert.DoesNotContain("CHALLENGES: OFF", Texts());
        }

        [Fact]
        public void GameStartLocksInAndTracksOnlyLocalPlayersAndAnnouncesUnlocks()
        {
            ChallengeState.RPC_Sync(true, 0);
            Player[] p = Host.Floor((0, -5f), (1, 5f));
            // Player 2 is made remote, so it should get no tracker.
            p[1].data.view.IsMine = false;
            Match.StartGame();
            // Turning challenges off after the start leaves ActiveThisGame true, because the
            // setting is locked in for the current game.
            ChallengeState.RPC_Sync(false, 0);
            Assert.True(ChallengeState.ActiveThisGame);
            Assert.NotNull(p[0].GetComponent<ChallengeTracker>());
            Assert.Null(p[1].GetComponent<ChallengeTracker>());
            Assert.False(p[0].GetComponent<ChallengeTracker>().Unlocked(ChallengeId.Pyromaniac));

            // Picking Fire Rounds unlocks Pyromaniac, and the 0.6 s gives the "NEW!" announcement
            // time to appear on screen.
            Match.Pick(p[0], "Fire Rounds");
            Host.Run(0.6f);
            Assert.True(p[0].GetComponent<ChallengeTracker>().Unlocked(ChallengeId.Pyromaniac));
            Assert.True(Host.OnScreen("NEW!") && Host.OnScreen("Pyromaniac"));
        }

        [Fact]
        public void BulletsHitBlockedAndMissedCountForSharpshooterHitStreakAndUntouchable()
        {
            Player[] p = Game(new[] { (0, -5f), (1, 5f) });
            // With 1000 health, two 55-damage hits cannot kill the target and end the point.
            p[1].data.health = 1000f;
            // The shot aims at (5, 0.5), where the enemy stands.
            Host.Shoot(p[0], 5f, 0.5f);
            Host.Shoot(p[0], 5f, 0.5f);
            Assert.Equal(2, Progress(p[0], ChallengeId.Sharpshooter));
            Assert.Equal(2, Progress(p[0], ChallengeId.HitStreak));
            // This shot aims far above the enemy. The 3 s let it count as a miss, which resets
            // HitStreak to 0 but leaves Sharpshooter's hit count at 2.
            Host.Shoot(p[0], 5f, 20f);
            Host.Run(3f);
            Assert.Equal(0, Progress(p[0], ChallengeId.HitStreak));
            Assert.Equal(2, Progress(p[0], ChallengeId.Sharpshooter));

            // Player 2 blocks a shot aimed at them, and the blocked shot counts toward Untouchable
            // for the blocker, not the shooter.
            Match.PointStart();
            Host.Block(p[1]);
            Host.Shoot(p[0], 5f, 0.5f);
            Assert.Equal(1, Progress(p[1], ChallengeId.Untouchable));
        }

        [Fact]
        public void PointsCountForPacifistUnderdogAndMarathon()
        {
            Player[] p = Game(new[] { (0, -5f), (1, 5f) });
            // Host.Kill takes the victim first and the killer second, so player 2 loses five
            // points and trails 0 to 5.
            for (int i = 0; i < 5; i++)
            {
                Host.Kill(p[1], p[0]);
                Match.PointEnd();
                Match.PointStart();
            }
            Assert.Equal(0, Progress(p[1], ChallengeId.Underdog));
            // Player 2 wins a point while trailing, which counts once for Underdog and completes
            // Pacifist with one point.
            Host.Kill(p[0], p[1]);
            Match.PointEnd();
            Assert.Equal(1, Progress(p[1], ChallengeId.Underdog));
            Assert.Equal(1, Progress(p[1], ChallengeId.Pacifist));
            Assert.True(p[1].GetComponent<ChallengeTracker>().Done(ChallengeId.Pacifist));

            Match.PointStart();
            // Holding jump under a gravity force of 1 keeps player 1 airborne, and 2.2 s of that
            // gives Marathon a progress of 2.
            p[0].data.input.holdJump = true;
            p[0].GetComponent<Gravity>().gravityForce = 1f;
            Host.Run(2.2f);
            Assert.Equal(2, Progress(p[0], ChallengeId.Marathon));
        }

        [Fact]
        public void BouncedKillsCountForBounceLordAndTrickShot()
        {
            // The third player stands near the middle, where only a shot with several bounces
            // reaches them. All three players' hits use Bounce Lord's extra reflects.
            Player[] p = Game(new[] { (0, -5f), (1, 5f), (1, 0.3f) }, (0, "Bounce Lord"));
            Match.AddBox("Ceiling", 0f, 6f, 60f, 2f);
            // With 10 health, any hit kills, so progress depends only on the shot's path.
            p[1].data.health = 10f;
            Host.Shoot(p[0], 0f, 5f);
            Host.Run(0.2f);
            Assert.True(p[1].data.dead);
            // A kill after one bounce, off the ceiling, counts for Bounce Lord but not for Trick
            // Shot.
            Assert.Equal(1, Progress(p[0], ChallengeId.BounceLord));
            Assert.Equal(0, Progress(p[0], ChallengeId.TrickShot));

            // Off the ceiling, then the floor, then into the enemy.
            p[2].data.health = 10f;
            Host.Shoot(p[0], -4f, 2.5f);
            Host.Run(0.2f);
            Assert.True(p[2].data.dead);
            Assert.Equal(1, Progress(p[0], ChallengeId.TrickShot));
        }

        [Fact]
        public void CrowdControlCountsTwoInOneZoneAndItsRewardWidensTheZone()
        {
            // The two enemies stand 6 units on either side of the aim point (0, 0.5). The zone
            // must catch both at once for Crowd Control to be done.
            Player[] p = Game(new[] { (0, -20f), (1, 6f), (1, -6f) }, (0, "Gravity Crush"), (0, "Crowd Control"));
            Host.AimAt(p[0], 0f, 0.5f);
            Host.Block(p[0]);
            Host.Run(1f);
            Assert.True(p[1].data.health < 100f && p[2].data.health < 100f);
            Assert.True(p[0].GetComponent<ChallengeTracker>().Done(ChallengeId.CrowdControl));
        }

        [Fact]
        public void ElementHitsCountForPyromaniacPlagueDoctorOverloadAndColdBlooded()
        {
            Player[] p = Game(new[] { (0, -5f), (1, 5f) }, (0, "Fire Rounds"), (0, "Venom Rounds"), (0, "Arc Rounds"), (0, "Frost Rounds"));
            p[1].data.health = 1000f;
            Host.Shoot(p[0], 5f, 0.5f);
            // After 2.1 s the single shot's element effects have run their course, giving the
            // counts asserted below.
            Host.Run(2.1f);
            Assert.Equal(1, Progress(p[0], ChallengeId.Overload));
            Assert.Equal(2, Progress(p[0], ChallengeId.Pyromaniac));
            Assert.Equal(2, Progress(p[0], ChallengeId.PlagueDoctor));
            Host.Kill(p[1], p[0]);
            Assert.Equal(1, Progress(p[0], ChallengeId.ColdBlooded));
        }

        [Fact]
        public void ElementRewardsActThroughTheirNames()
        {
            Player[] p = Game(new[] { (0, -10f), (1, 5f), (1, 8f), (1, 10f) },
                (0, "Fire Rounds"), (0, "Pyromaniac"), (0, "Arc Rounds"), (0, "Overcharge"), (0, "Overload"),
                (0, "Frost Rounds"), (0, "Cold Blooded"), (0, "Venom Rounds"), (0, "Plague Doctor"),
                (0, "Raise Earth"), (0, "Landslide"), (0, "Unmake"), (0, "Into the Void"));
            foreach (Player q in p.Skip(1)) q.data.health = q.data.maxHealth = 1000f;
            // The Pyromaniac reward raises the burn rate from 7 to 10.5 per second.
            Assert.Equal(7f * 1.5f, TordeMex.Elements.ElementHits.BurnDps(p[0]), 3);
            // Four hits are enough to trigger the overcharge here, where a plain Overcharge needs
            // five, which the element tests show.
            for (int i = 0; i < 4; i++) Host.Shoot(p[0], 5f, 0.5f);
            Assert.True(Host.Logged("Moment: OVERCHARGED! PLAYER 1"));
            // Arc hops from the first enemy reach the second and third.
            Assert.True(p[2].data.health < 1000f && p[3].data.health < 1000f);
            TordeMex.Elements.ElementStatus status = p[1].GetComponent<TordeMex.Elements.ElementStatus>();
            Assert.True(status.HealBlocked);
            float before = p[1].data.health;
            // Healing is blocked, so the 50 points of healing leave health exactly as it was.
            p[1].data.healthHandler.Heal(50f);
            Assert.Equal(before, p[1].data.health);
            Host.Run(3f);
            Assert.True(status.Chilled);

            // Landslide raises a platform half again as wide; Into the Void erases 3 units around the aim.
            GameObject ledge = Match.AddBox("Ledge", 0f, 8f, 1f, 1f);
            GameObject near = Match.AddBox("Near", 2.5f, 8f, 1f, 1f);
            Host.AimAt(p[0], 0f, 8f);
            Host.Block(p[0]);
            // With Landslide, the raised platform's collider is 4 × 1.5 = 6 units wide.
            Assert.Equal(4f * 1.5f, Object.FindObjectsOfType<TordeMex.Elements.EarthPlatform>().Single().GetComponent<BoxCollider2D>().size.x, 3);
            Host.Run(1f);
            // Into the Void removes both the box under the aim point and the one 2.5 units away,
            // within its 3-unit reach.
            Assert.False(ledge.activeSelf || near.activeSelf);
        }

        [Fact]
        public void HudShowsThreeToastsForTheirTimeAndTheListWhilePicking()
        {
            Player[] p = Game(new[] { (0, -5f), (1, 5f) });
            // Host.Kill takes the victim first, so player 2 kills player 1. Player 2's hit,
            // followed by the shot that player 1 blocks in the next point, raise three toasts
            // together.
            Host.Kill(p[1], p[0]);
            Host.Shoot(p[1], -5f, 0.5f);
            Match.PointStart();
            Host.Block(p[0]);
            Host.Shoot(p[1], -5f, 0.5f);
            Host.Run(0.1f);
            Assert.Equal(new[] { "Hit Streak", "Sharpshooter", "Untouchable" },
                GUI.Drawn.Where(t => ChallengeList.All.Any(d => d.Name == t)).OrderBy(t => t).ToArray());
            Host.Run(2.5f);
            // After 2.5 s more, the Untouchable toast has timed out.
            Assert.DoesNotContain("Untouchable", GUI.Drawn);

            Match.PickStart();
            Host.Run(0.1f);
            Assert.Contains("Rampage", GUI.Drawn);
            // During picking, the list shows Rampage at a progress of 1 out of 10.
            Assert.Contains("1/10", GUI.Drawn);
            // "CHALLENGES" is 10 characters long, so this accepts any drawn string that ends with
            // it, such as a heading with a prefix.
            Assert.Contains("CHALLENGES", GUI.Drawn.Select(t => t.Substring(Mathf.Max(0, t.Length - 10))));
            Match.PickEnd();
        }

        [Fact]
        public void RewardIsGrantedOnceThroughApplyCardStatsWithItsEffect()
        {
            Player[] p = Game(new[] { (0, -5f), (1, 5f) });
            // Ending a point with no one hit grants player 1 the Pacifist reward. Its effect shows
            // as two projectiles and its name appears on the card bar.
            Match.PointEnd();
            Assert.Contains(p[0].data.currentCards, c => c.cardName == "Pacifist");
            Assert.Equal(2, p[0].data.weaponHandler.gun.numberOfProjectiles);
            Assert.Contains("Pacifist", CardBarHandler.instance.bars[0]);
            // The 0.2 s gives the completion banner time to appear on the canvas.
            Host.Run(0.2f);
            string[] canvas = Object.FindObjectsOfType<Text>().Select(t => t.text).ToArray();
            Assert.Contains("CHALLENGE COMPLETE", canvas);
            Assert.Contains(canvas, t => t.StartsWith("PLAYER 1 EARNED"));

            // A repeated grant for the same player and challenge adds no second card and does not
            // stack the effect.
            ChallengeRewards.RPC_Grant(p[0].playerID, (int)ChallengeId.Pacifist);
            Assert.Equal(1, p[0].data.currentCards.Count(c => c.cardName == "Pacifist"));
            Assert.Equal(2, p[0].data.weaponHandler.gun.numberOfProjectiles);
        }

        [Fact]
        public void RewardCardsWithSetupChangeThePlayersFigures()
        {
            Player[] p = Host.Floor((0, 0f));
            string[] rewards = { "Untouchable", "Serial Clutcher", "Marathon", "Underdog", "Pacifist", "Rampage", "Hit Streak",
                "Bounce Lord", "Trick Shot", "Snipe", "Sharpshooter" };
            foreach (string r in rewards) Match.Pick(p[0], r);
            CharacterData d = p[0].data;
            Gun gun = d.weaponHandler.gun;
            // The reward stats combine by multiplying, for example block cooldown 4 × 0.6 = 2.4,
            // gravity 30 × 0.8 = 24, and damage 1.15 × 1.2 × 1.25 = 1.725.
            Assert.Equal(4f * 0.6f, d.block.Cooldown, 3);
            Assert.Equal(150f, d.maxHealth, 3);
            Assert.Equal(2, d.jumps);
            Assert.Equal(30f * 0.8f, p[0].GetComponent<Gravity>().gravityForce, 3);
            Assert.Equal(1, d.stats.respawns);
            Assert.Equal(2, gun.numberOfProjectiles);
            Assert.Equal(1.15f * 1.2f * 1.25f, gun.damage, 3);
            Assert.Equal(1.15f, d.stats.movementSpeed, 3);
            Assert.Equal(0.3f * 0.75f, gun.attackSpeed, 3);
            Assert.Equal(2, gun.reflects);
            Assert.Equal(1.5f, gun.dmgMOnBounce, 3);
            Assert.Equal(1.6f * 1.4f, gun.projectileSpeed, 3);
        }
    }
}
