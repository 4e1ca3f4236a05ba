/*
 * Tests the bullet element cards through the Host and Match helpers. That covers fire, lightning,
 * frost, venom and void hits, the burn and venom tick damage, death effects that chain or spread,
 * the elemental boosters that raise ElementRegistry.Power, the element labels added to card
 * descriptions, and card draws that depend on which elements a player owns. Host.Armed gives the
 * listed cards and places the players, and a shot aimed at (5, 0.5) hits the enemy standing at x
 * 5. Tough raises health so that several 55-damage hits cannot kill.
 */
using System.Linq;
using TordeMex.Elements;
using UnboundLib.Utils;
using UnityEngine;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>Bullet element cards, boosters, death effects, element tags and gated draws.</summary>
    [Collection("Plugin")]
    public class ElementTests
    {
        public ElementTests()
        {
            Host.NewMatch();
        }

        private static void Tough(params Player[] players)
        {
            foreach (Player p in players) p.data.health = p.data.maxHealth = 1000f;
        }

        [Fact]
        public void FireRoundsBurnsInTicksAndWallHitsLeaveBurningPatches()
        {
            Player[] p = Host.Armed(new[] { "Fire Rounds" }, (0, -5f), (1, 5f), (1, -8.5f));
            Host.Shoot(p[0], 5f, 0.5f);
            Host.Run(3.2f);
            // Twelve 0.25 s ticks of 1.75 after the bullet's 55.
            Assert.Equal(100f - 55f - 7f * 3f, p[1].data.health, 3);

            // The shot aims below the floor near the enemy at -8.5, so it hits the ground and
            // leaves a burning patch that hurts that enemy. That enemy was not hit directly, so it
            // ends between 90 and 99 health.
            Host.Shoot(p[0], -10f, -0.5f);
            Host.Run(0.5f);
            Assert.InRange(p[2].data.health, 90f, 99f);
            Assert.NotEmpty(Object.FindObjectsOfType<FirePatch>());
        }

        [Fact]
        public void FireTrailAloneBurnsAtHalfRateAndDropsPatches()
        {
            Player[] p = Host.Armed(new[] { "Fire Trail" }, (0, -5f), (1, 5f));
            Host.Shoot(p[0], 5f, 0.5f);
            Host.Run(0.5f);
            Assert.NotEmpty(Object.FindObjectsOfType<FirePatch>());
            Host.Run(3f);
            // The 45 is 100 minus the bullet's 55. The trail burns at 3.5 per second, half of Fire
            // Rounds' 7, so over 3 s it takes a further 10.5.
            Assert.Equal(45f - 3.5f * 3f, p[1].data.health, 0);
        }

        [Fact]
        public void CombustionExplodesOnTheBurningDeadAndChains()
        {
            Player[] p = Host.Armed(new[] { "Fire Rounds", "Combustion" }, (0, -10f), (1, 5f), (1, 8f), (1, 12f));
            // Both enemies are set burning by hand, and the second has only 10 health, so the
            // first one's explosion kills it.
            ElementStatus.For(p[1]).Ignite(p[0], 7f, 3f);
            ElementStatus.For(p[2]).Ignite(p[0], 7f, 3f);
            p[2].data.health = 10f;
            Host.Run(0.1f);
            Host.Kill(p[1], p[0]);
            Host.Run(0.1f);
            Assert.True(p[2].data.dead);
            // The second explosion, from the enemy at x 8, reaches the enemy at x 12. That shows
            // the chaining, and the enemy loses at least 15 health.
            Assert.True(p[3].data.health <= 85f);
            Assert.True(Host.Logged("Moment: COMBUSTION! PLAYER 1"));
        }

        [Fact]
        public void ArcRoundsHopsToTheNearestEnemiesInRange()
        {
            Player[] p = Host.Armed(new[] { "Arc Rounds" }, (0, -10f), (1, 5f), (1, 9f), (1, 11f), (1, 20f));
            Host.Shoot(p[0], 5f, 0.5f);
            // The hop reaches the enemy 4 units from the one that was hit, dealing 35 % of 55,
            // which is 19.25. The enemy at x 11, 6 units from the first target, is never reached,
            // and neither is the one at x 20.
            Assert.Equal(100f - 55f * 0.35f, p[2].data.health, 2);
            Assert.Equal(100f, p[3].data.health);
            Assert.Equal(100f, p[4].data.health);
        }

        [Fact]
        public void OverchargeStunsAndHurtsOnTheFifthHit()
        {
            Player[] p = Host.Armed(new[] { "Overcharge" }, (0, -5f), (1, 5f));
            Tough(p[1]);
            for (int i = 0; i < 4; i++) Host.Shoot(p[0], 5f, 0.5f);
            Assert.Equal(1000f - 4 * 55f, p[1].data.health, 1);
            Assert.False(p[1].data.stunHandler.IsStunned);
            Host.Shoot(p[0], 5f, 0.5f);
            // The fifth hit adds 20 damage on top of the five 55-damage hits and stuns the target
            // for 1 s.
            Assert.Equal(1000f - 5 * 55f - 20f, p[1].data.health, 1);
            Assert.True(Host.Logged("player 2 stunned for 1.00 s"));
            Assert.True(Host.Logged("Moment: OVERCHARGED! PLAYER 1"));
        }

        [Fact]
        public void FrostRoundsMakeTheGroundSlippery()
        {
            Player[] p = Host.Armed(new[] { "Frost Rounds" }, (0, -10f), (1, 5f));
            Host.Shoot(p[0], 5f, 0.5f);
            p[1].data.input.move = 1f;
            Host.Run(Host.Frame * 2);
            // While chilled, two frames of full input reach less than 2 units per second. Once the
            // 3 s chill has ended, the same input reaches the full 10.
            Assert.True(p[1].data.playerVel.Velocity.x < 2f);
            p[1].data.input.move = 0f;
            Host.Run(3f);
            p[1].data.input.move = 1f;
            Host.Run(Host.Frame * 2);
            Assert.Equal(10f, p[1].data.playerVel.Velocity.x);
        }

        [Fact]
        public void BrainFreezeDelaysTheInputs()
        {
            Player[] p = Host.Armed(new[] { "Brain Freeze" }, (0, -5f), (1, 5f));
            Host.Shoot(p[0], 5f, 0.5f);
            p[1].data.input.move = 1f;
            float x = p[1].transform.position.x;
            Host.Run(0.14f);
            // For 0.14 s the pressed input has not yet moved the player, and by 0.34 s it has.
            Assert.Equal(x, p[1].transform.position.x, 3);
            Host.Run(0.2f);
            Assert.True(p[1].transform.position.x > x + 0.5f);
        }

        [Fact]
        public void ShatterHitsOnlyAnAlreadyChilledEnemyHarder()
        {
            Player[] p = Host.Armed(new[] { "Frost Rounds", "Shatter" }, (0, -5f), (1, 5f));
            Tough(p[1]);
            Host.Shoot(p[0], 5f, 0.5f);
            Assert.Equal(1000f - 55f, p[1].data.health, 1);
            Host.Shoot(p[0], 5f, 0.5f);
            // The first hit only chills the target. The second hit lands on a chilled target and
            // deals 55 × 1.3 = 71.5.
            Assert.Equal(1000f - 55f - 55f * 1.3f, p[1].data.health, 1);
        }

        [Fact]
        public void VenomStacksAndBurstsOnTheFifth()
        {
            Player[] p = Host.Armed(new[] { "Venom Rounds" }, (0, -10f), (1, 5f), (1, 8f));
            Tough(p[1]);
            for (int i = 0; i < 5; i++) Host.Shoot(p[0], 5f, 0.5f);
            ElementStatus status = p[1].GetComponent<ElementStatus>();
            Assert.Equal(5, status.VenomStacks);
            // At five stacks the venom bursts. The snapshot gives 2 damage per second per stack,
            // times 5 stacks, for 10. The enemy at x 8, 3 units away, receives 2 stacks.
            Assert.Equal(10f, status.SnapVenomDpsPerStack * status.SnapVenomStacks, 2);
            Assert.Equal(2, p[2].GetComponent<ElementStatus>().VenomStacks);
            float before = p[2].data.health;
            Host.Run(1.04f);
            // Two stacks at 2 damage per second over about a second remove 4 health.
            Assert.Equal(before - 4f, p[2].data.health, 3);
        }

        [Fact]
        public void CorrosionSlowsReloadAndBlockAndRestoresThemExactly()
        {
            Player[] p = Host.Armed(new[] { "Corrosion" }, (0, -5f), (1, 5f));
            GunAmmo ammo = p[1].data.weaponHandler.gun.GetComponentInChildren<GunAmmo>();
            ammo.reloadTimeMultiplier = 1.2f;
            Host.Shoot(p[0], 5f, 0.5f);
            // Corrosion adds 0.6 to the reload multiplier, taking it from 1.2 to 1.8, and raises
            // the block cooldown from 4 to 6.
            Assert.Equal(1.8f, ammo.reloadTimeMultiplier, 4);
            Assert.Equal(6f, p[1].data.block.Cooldown, 3);
            // A change made while corroded survives. The 0.6 is subtracted rather than the old
            // value being restored, so 1.9 returns to 1.3.
            ammo.reloadTimeMultiplier += 0.1f;
            Host.Run(4f);
            Assert.Equal(1.3f, ammo.reloadTimeMultiplier, 4);
            Assert.Equal(4f, p[1].data.block.Cooldown, 3);
        }

        [Fact]
        public void ContagionPassesTheStacksToTheNearestEnemyOnDeath()
        {
            Player[] p = Host.Armed(new[] { "Venom Rounds", "Contagion" }, (0, -10f), (1, 5f), (1, 12f), (1, 20f));
            Tough(p[1]);
            Host.Shoot(p[0], 5f, 0.5f);
            Host.Shoot(p[0], 5f, 0.5f);
            Host.Run(0.1f);
            Host.Kill(p[1], p[0]);
            Host.Run(0.1f);
            // The two stacks move to the enemy at x 12, the nearest one, and the one at x 20 never
            // gets an ElementStatus at all.
            Assert.Equal(2, p[2].GetComponent<ElementStatus>().VenomStacks);
            Assert.Null(p[3].GetComponent<ElementStatus>());
        }

        [Fact]
        public void RiftRoundsStabTheNearestEnemyFromAWallHit()
        {
            Player[] p = Host.Armed(new[] { "Rift Rounds" }, (0, -10f), (1, 5f), (1, 30f));
            // The shot hits the ground at (0, -0.5). From there it stabs the nearest enemy for 30
            // % of 55, which is 16.5, and the enemy at x 30 takes nothing.
            Host.Shoot(p[0], 0f, -0.5f);
            Assert.Equal(100f - 55f * 0.3f, p[1].data.health, 2);
            Assert.Equal(100f, p[2].data.health);
        }

        [Fact]
        public void HollowLetsEveryFourthHitThrough()
        {
            Player[] p = Host.Armed(new[] { "Hollow" }, (1, 5f), (0, -5f));
            Tough(p[0]);
            for (int i = 1; i <= 4; i++)
            {
                float before = p[0].data.health;
                Host.Shoot(p[1], 5f, 0.5f);
                // Of four equal hits, the first three remove 55 each and the fourth removes
                // nothing.
                Assert.Equal(i == 4 ? 0f : 55f, before - p[0].data.health, 1);
            }
        }

        [Fact]
        public void BoostersRaisePowerAndCardsSortByElement()
        {
            Player[] p = Host.Floor((0, 0f));
            Assert.Equal(1f, ElementRegistry.Power(p[0], Element.Fire));
            Match.Pick(p[0], "Inferno");
            // One Inferno raises fire power from 1 to 1.3.
            Assert.Equal(1.3f, ElementRegistry.Power(p[0], Element.Fire), 4);
            Match.Pick(p[0], "Fire Rounds");
            Match.Pick(p[0], "Fire Trail");
            Match.Pick(p[0], "Inferno");
            Assert.Equal(2, ElementRegistry.Count(p[0], Element.Fire));
            // Two fire cards plus a second Inferno give a fire power of 2. Inferno is not counted
            // as a fire card, since Of returns null for it.
            Assert.Equal(1f + 2 * 0.5f, ElementRegistry.Power(p[0], Element.Fire), 4);
            foreach (string booster in new[] { "Thunderstorm", "Permafrost", "Pandemic", "Oblivion", "Event Horizon", "Bedrock", "Jet Stream" })
                Match.Pick(p[0], booster);
            // One of each of the other boosters raises its element's power to 1.3.
            Assert.Equal(1.3f, ElementRegistry.Power(p[0], Element.Void), 4);
            Assert.Equal(1.3f, ElementRegistry.Power(p[0], Element.Lightning), 4);

            CardInfo arc = CardManager.Find("Arc Rounds");
            Assert.Equal(Element.Lightning, ElementRegistry.Of(arc));
            Assert.Null(ElementRegistry.Of(CardManager.Find("Inferno")));
            Assert.Null(ElementRegistry.Of(CardManager.Find("Clutch")));
        }

        [Fact]
        public void ElementCardsCarryTheirLabelOnce()
        {
            // The game-start hook tags the cards, and the pick-start hook tags them again.
            Match.StartGame();
            Match.PickStart();
            string fire = CardManager.Find("Fire Rounds").cardDestription;
            Assert.StartsWith("<b><color=#", fire);
            // The description gets its label added at both game start and pick start, yet the fire
            // label appears only once and the description starts with a coloured bold tag.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(fire, @"\[FIRE\]"));
            Assert.Contains("[FIRE BUFF]", CardManager.Find("Inferno").cardDestription);
            // A card with no element gets no bracketed label.
            Assert.DoesNotContain("[", CardManager.Find("Clutch").cardDestription);
        }

        [Fact]
        public void DrawsRerollRewardsAndCardsOfAMissingElement()
        {
            Player[] p = Host.Floor((0, 0f));
            string[] fireGated = { "Inferno", "Fire Trail", "Combustion" };
            CardInfo[] pool = CardChoice.instance.cards;
            try
            {
                CardChoice.instance.cards = pool.Where(c => fireGated.Contains(c.cardName) || c.cardName == "Clutch")
                    .Append(CardManager.Find("Rampage")).ToArray();
                // No fire card is owned yet, so every draw skips both the fire-gated cards and the
                // Rampage reward and lands on Clutch, 30 times out of 30.
                for (int i = 0; i < 30; i++) Assert.Equal("Clutch", Match.Draw(p[0]).cardName);
                Match.Pick(p[0], "Fire Rounds");
                // Once Fire Rounds is owned, the gated cards come up within 30 draws.
                Assert.Contains(Enumerable.Range(0, 30).Select(_ => Match.Draw(p[0]).cardName), n => fireGated.Contains(n));

                CardChoice.instance.cards = new[] { CardManager.Find("Rampage") };
                // When the pool holds only a reward, the draw still returns it.
                Assert.Equal("Rampage", Match.Draw(p[0]).cardName);
            }
            finally
            {
                // The finally block puts back the shared card pool even if an assertion fails.
                CardChoice.instance.cards = pool;
            }
        }

        [Fact]
        public void TicksHurtOnlyOnTheOwnersMachine()
        {
            Player[] p = Host.Armed(new[] { "Fire Rounds" }, (0, -5f), (1, 5f), (1, 8f));
            ElementStatus.For(p[1]).Ignite(p[0], 7f, 3f);
            ElementStatus.For(p[2]).Ignite(p[0], 7f, 3f);
            // This enemy belongs to another machine, so its burn ticks deal nothing here. The
            // local enemy loses 7 in one second.
            p[2].data.view.IsMine = false;
            Host.Run(1f);
            Assert.Equal(93f, p[1].data.health, 0);
            Assert.Equal(100f, p[2].data.health);
        }
    }
}
