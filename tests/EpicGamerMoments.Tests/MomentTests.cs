/*
 * Exercises each moment card by staging kills, blocks, shots and point changes through the test
 * host. It then checks gun and stat multipliers, timed reverts and banner text. Cards are named by
 * their display strings through Host.Armed and Match.Pick. The expected numbers rest on what the
 * assertions show as base values: attack speed 0.3, damage 1, movement speed 1, and 55 health lost
 * per bullet hit. The last test checks the announcer queue directly through MomentBanner.Show.
 */
using TordeMex;
using UnityEngine;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>The nine moment cards through MomentsTracker, and the banner that announces them.</summary>
    [Collection("Plugin")]
    public class MomentTests
    {
        public MomentTests()
        {
            Host.NewMatch();
        }

        [Fact]
        public void ClutchHealsAndSpeedsFireForFourSeconds()
        {
            Player[] p = Host.Armed(new[] { "Clutch" }, (0, -5f), (1, 5f));
            p[0].data.health = 25f;
            Host.Kill(p[1], p[0]);
            Host.Run(0.1f);

            // A clutch kill at 25 health heals fully and cuts attack speed from 0.3 to 0.2. That
            // value returns to 0.3 once the four seconds have passed.
            Assert.Equal(100f, p[0].data.health);
            Assert.Equal(0.2f, p[0].data.weaponHandler.gun.attackSpeed, 4);
            // The banner shows the moment and the killer's label. p[0] is drawn as PLAYER 1.
            Assert.True(Host.OnScreen("CLUTCH!") && Host.OnScreen("PLAYER 1"));
            Host.Run(4f);
            Assert.Equal(0.3f, p[0].data.weaponHandler.gun.attackSpeed, 4);
        }

        [Fact]
        public void LastBulletBoostsTheFinalRoundAndAKillOnEmptyReloads()
        {
            Player[] p = Host.Armed(new[] { "Last Bullet" }, (0, -5f), (1, 5f));
            Gun gun = p[0].data.weaponHandler.gun;
            // The first two shots aim high at y 10 and miss. After the second, one round is left,
            // and damage is raised to 1.75 ahead of that final round.
            Host.Shoot(p[0], 5f, 10f);
            Assert.Equal(1f, gun.damage, 4);
            Host.Shoot(p[0], 5f, 10f);
            Assert.Equal(1.75f, gun.damage, 4);
            // The last round hits p[1] for 55 × 1.75 = 96.25, leaving 3.75 health. Damage then
            // drops back to 1 and the empty gun starts reloading.
            Host.Shoot(p[0], 5f, 0.5f);
            Assert.Equal(1f, gun.damage, 4);
            Assert.Equal(100f - 55f * 1.75f, p[1].data.health, 2);
            Assert.True(gun.isReloading);

            // A kill while reloading cancels the reload and fills the magazine to 3.
            Host.Kill(p[1], p[0]);
            Host.Run(0.1f);
            Assert.False(gun.isReloading);
            Assert.Equal(3, gun.GetComponentInChildren<GunAmmo>().Ammo);
            Assert.True(Host.OnScreen("LAST BULLET!"));
        }

        [Fact]
        public void ParryGodRefundsTheBlockOncePerWindow()
        {
            Player[] p = Host.Armed(new[] { "Parry God" }, (0, -5f), (1, 5f));
            Block block = p[0].data.block;

            // Blocking just before p[1]'s shot takes no damage and refills the block cooldown at
            // once.
            Host.Block(p[0]);
            Host.Shoot(p[1], -5f, 0.5f);
            Assert.Equal(100f, p[0].data.health);
            Assert.True(block.counter >= block.Cooldown);
            Assert.True(Host.OnScreen("PARRIED!"));

            // A second parry straight after does not refund, because the refund window has not
            // reopened.
            Host.Block(p[0]);
            Host.Shoot(p[1], -5f, 0.5f);
            Assert.True(block.counter < block.Cooldown);
            Host.NoErrors();

            // Four copies refund once a second, but a refund exactly a second on shows no banner.
            for (int i = 0; i < 3; i++) Match.Pick(p[0], "Parry God");
            Host.Run(3f);
            // Stepping to the next whole second means the two direct calls land exactly 1.0 s
            // apart. The second call still refunds, so with four copies a window of exactly one
            // second counts as reopened.
            Engine.Step(System.MathF.Ceiling(Time.time) - Time.time);
            block.BlockProjectileAction(null, Vector3.left, p[0].transform.position);
            Engine.Step(1f);
            block.counter = 0f;
            block.BlockProjectileAction(null, Vector3.left, p[0].transform.position);
            Assert.True(block.counter >= block.Cooldown);
            Host.Run(2f);
            Assert.False(Host.OnScreen("PARRIED!"));
        }

        [Fact]
        public void HypeTrainStacksAttackSpeedAndMovePerKill()
        {
            Player[] p = Host.Armed(new[] { "Hype Train" }, (0, -5f), (1, 5f), (1, 8f), (1, 10f), (1, 12f), (1, 14f), (1, 16f));
            Host.Kill(p[1], p[0]);
            Host.Kill(p[2], p[0]);
            Host.Run(0.1f);
            // Two kills divide attack speed by 1.1 twice and multiply movement by 1.1 twice
            // (1.21). Damage is left alone.
            Assert.Equal(0.3f / 1.1f / 1.1f, p[0].data.weaponHandler.gun.attackSpeed, 4);
            Assert.Equal(1.21f, p[0].data.stats.movementSpeed, 4);
            Assert.Equal(1f, p[0].data.weaponHandler.gun.damage, 4);
            // The first kill's banner has used up its 1.8 s, so the x2 banner is on screen now.
            Host.Run(1.8f);
            Assert.True(Host.OnScreen("HYPE TRAIN x2"));

            // The train stops growing at five kills.
            for (int i = 3; i <= 6; i++) Host.Kill(p[i], p[0]);
            // Six kills in total still give only 1.1 to the fifth power.
            Assert.Equal(Mathf.Pow(1.1f, 5f), p[0].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void MainCharacterFiresOnceWhenLeftAloneAgainstTwo()
        {
            // p[0] and p[1] are team 0 against two on team 1. p[1]'s death leaves p[0] alone
            // against two.
            Player[] p = Host.Armed(new[] { "Main Character" }, (0, -5f), (0, -7f), (1, 5f), (1, 8f));
            // The block counter is emptied first so that the refill to the full cooldown can be
            // seen.
            p[0].data.block.counter = 0f;
            Host.Kill(p[1], p[2]);
            Host.Run(0.1f);

            Assert.Equal(1.5f, p[0].data.weaponHandler.gun.damage, 4);
            Assert.Equal(1.3f, p[0].data.stats.movementSpeed, 4);
            Assert.True(p[0].data.block.counter >= p[0].data.block.Cooldown);
            Assert.True(Host.OnScreen("1v2 MAIN CHARACTER"));
            // The damage boost is still 1.5 a second later.
            Host.Run(1f);
            Assert.Equal(1.5f, p[0].data.weaponHandler.gun.damage, 4);
        }

        [Fact]
        public void LowDiffStacksDamageAfterACleanPoint()
        {
            Player[] p = Host.Armed(new[] { "Low Diff" }, (0, -5f), (1, 5f));
            // A point end in which p[0] took no damage shows the banner, and the next point starts
            // with damage 1.05.
            Match.PointEnd();
            Host.Run(0.1f);
            Assert.True(Host.OnScreen("LOW DIFF"));
            Match.PointStart();
            Assert.Equal(1.05f, p[0].data.weaponHandler.gun.damage, 4);

            // p[0] takes 10 damage in the next point, so that point adds no stack. The stack it
            // already had stays at 1.05.
            p[0].data.healthHandler.CallTakeDamage(Vector2.up * 10f, Vector2.zero, null, p[1]);
            Match.PointEnd();
            Match.PointStart();
            Assert.Equal(1.05f, p[0].data.weaponHandler.gun.damage, 4);
        }

        [Fact]
        public void ComebackKidGrowsWithTheLossStreak()
        {
            Player[] p = Host.Armed(new[] { "Comeback Kid" }, (0, -5f), (1, 5f));
            // Dying in two points in a row gives damage 1.3 and movement 1.2. That fits 0.15 and
            // 0.1 per loss on top of 1.
            for (int i = 0; i < 2; i++)
            {
                Host.Kill(p[0], p[1]);
                Match.PointEnd();
                Match.PointStart();
            }
            Assert.Equal(1.3f, p[0].data.weaponHandler.gun.damage, 4);
            Assert.Equal(1.2f, p[0].data.stats.movementSpeed, 4);

            // The third point ends without p[0] dying, which breaks the streak. The banner shows,
            // damage returns to 1 and stays 1 into the next point.
            Match.PointEnd();
            Host.Run(0.1f);
            Assert.True(Host.OnScreen("COMEBACK!"));
            Assert.Equal(1f, p[0].data.weaponHandler.gun.damage, 4);
            Match.PointStart();
            Assert.Equal(1f, p[0].data.weaponHandler.gun.damage, 4);
        }

        [Fact]
        public void GravityCrushPullsEnemiesInAndHurtsByDistance()
        {
            Player[] p = Host.Armed(new[] { "Gravity Crush" }, (0, -10f), (1, 2f), (1, -3f), (1, 20f));
            Host.AimAt(p[0], 0f, 0.5f);
            Host.Block(p[0]);
            Host.Run(1f);

            // Health lost is 10 plus 2.5 per unit of distance from the aim point at x 0. p[1] at 2
            // loses 15 and p[2] at -3 loses 17.5. p[3] at x 20 is out of reach.
            Assert.Equal(100f - (10f + 2.5f * 2f), p[1].data.health, 1);
            Assert.Equal(100f - (10f + 2.5f * 3f), p[2].data.health, 1);
            Assert.Equal(100f, p[3].data.health);
            Assert.True(Mathf.Abs(p[1].transform.position.x) < 0.5f);
            Host.Run(0.1f);
            // The logged text carries the number of enemies hit (x2) and the caster's label.
            Assert.True(Host.Logged("Moment: GRAVITY CRUSH x2 PLAYER 1"));
        }

        [Fact]
        public void GravityCrushIsParriedByARecentBlock()
        {
            Player[] p = Host.Armed(new[] { "Gravity Crush" }, (0, -10f), (1, 2f));
            Host.AimAt(p[0], 0f, 0.5f);
            Host.Block(p[0]);
            // The target blocks right after the caster. That parries the crush: no damage, p[1]
            // stays at x 2, and the parry is logged for PLAYER 2.
            Host.Block(p[1]);
            Host.Run(1f);
            Assert.Equal(100f, p[1].data.health);
            Assert.Equal(2f, p[1].transform.position.x, 2);
            Assert.True(Host.Logged("Moment: PARRIED! PLAYER 2"));
        }

        [Fact]
        public void GravityWellPinsSlowsStopsJumpsAndSlamsTheAirborne()
        {
            Player[] p = Host.Armed(new[] { "Gravity Well" }, (0, -10f), (1, 2f), (1, -2f));
            // p[2] jumps first so it is in the air when the well lands, while p[1] stays on the
            // ground.
            p[2].data.input.tapJump = true;
            Host.Run(0.06f);
            Assert.False(p[2].data.isGrounded);
            Host.AimAt(p[0], 0f, 0.5f);
            Host.Block(p[0]);

            Assert.Equal(0.5f, p[1].data.stats.movementSpeed, 4);
            // A pinned player's jump input is ignored, so p[1] is still grounded.
            p[1].data.input.tapJump = true;
            Host.Run(0.1f);
            Assert.True(p[1].data.isGrounded);
            Host.Run(0.5f);
            // Only the airborne p[2] is slammed, losing 25. The grounded p[1] takes nothing.
            Assert.Equal(75f, p[2].data.health, 2);
            Assert.Equal(100f, p[1].data.health);
            Assert.True(Host.Logged("Moment: SLAMMED! PLAYER 3"));

            // After three more seconds the pin has run out and speed is back to 1.
            Host.Run(3f);
            Assert.Equal(1f, p[1].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void BuffsRevertExactlyOnDeathAndWhenTheTrackerGoes()
        {
            Player[] p = Host.Armed(new[] { "Hype Train" }, (0, -5f), (1, 5f), (1, 8f));
            Host.Kill(p[1], p[0]);
            // 0.5 is added outside the card, making 1.6. Death must remove only the card's own
            // share, leaving 1.5 and base attack speed.
            p[0].data.stats.movementSpeed += 0.5f;
            Host.Kill(p[0], p[2]);
            Assert.Equal(1.5f, p[0].data.stats.movementSpeed, 4);
            Assert.Equal(0.3f, p[0].data.weaponHandler.gun.attackSpeed, 4);

            Match.PointStart();
            Host.Kill(p[1], p[0]);
            // A new kill multiplies the current 1.5 by 1.1, giving 1.65. Destroying the tracker
            // takes back exactly that, once Unity carries out the deferred Destroy at the end of
            // the frame.
            Assert.Equal(1.65f, p[0].data.stats.movementSpeed, 4);
            Object.Destroy(p[0].GetComponent<MomentsTracker>());
            Host.Run(Host.Frame);
            Assert.Equal(1.5f, p[0].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void SelfAndTeamKillsGrantNothing()
        {
            Player[] p = Host.Armed(new[] { "Hype Train" }, (0, -5f), (0, -8f), (1, 5f));
            // p[1] is p[0]'s teammate, p[0] then damages itself, and p[2] dies with no killer.
            // None of these may count as a kill.
            Host.Kill(p[1], p[0]);
            p[0].data.health = 50f;
            p[0].data.healthHandler.CallTakeDamage(Vector2.up * 1f, Vector2.zero, null, p[0]);
            Host.Kill(p[2], null);
            Assert.Equal(1f, p[0].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void ANewGameTakesTheCardAway()
        {
            Player[] p = Host.Armed(new[] { "Hype Train" }, (0, -5f), (1, 5f), (1, 8f));
            // After StartGame the old card gives nothing. Picking it again starts a fresh stack,
            // so one kill gives exactly 1.1.
            Match.StartGame();
            Match.PointStart();
            Host.Kill(p[1], p[0]);
            Assert.Equal(1f, p[0].data.stats.movementSpeed, 4);
            Match.Pick(p[0], "Hype Train");
            Host.Kill(p[2], p[0]);
            Assert.Equal(1.1f, p[0].data.stats.movementSpeed, 4);
        }

        [Fact]
        public void BannerQueueHoldsFourShowsEachForItsTimeAndNamesThePlayer()
        {
            Player[] p = Host.Floor((0, 0f), (1, 4f));
            Host.Run(0.1f);
            MomentBanner.Show("B1", null, Color.white);
            Host.Run(0.1f);
            // B1 has no player and is showing. B2 to B6 are queued for p[1], so PLAYER 2 cannot be
            // drawn until B2's turn.
            for (int i = 2; i <= 6; i++) MomentBanner.Show("B" + i, p[1], Color.white);
            Assert.True(Host.OnScreen("B1"));
            Assert.DoesNotContain("PLAYER 2", GUI.Drawn);
            // Each banner lasts 1.8 s, so B2 follows after one slot and B5 three slots later.
            Host.Run(1.8f);
            Assert.True(Host.OnScreen("B2") && Host.OnScreen("PLAYER 2"));
            Host.Run(1.8f * 3);
            Assert.True(Host.OnScreen("B5"));
            // B6 never appears: with B2 to B5 already waiting, the queue of four had no room for
            // it.
            Host.Run(1.8f);
            Assert.False(Host.OnScreen("B6"));
        }
    }
}
