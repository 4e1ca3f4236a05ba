/*
 * Tests the block, jump and stance powers against map pieces, loose bodies and players in the
 * simulated scene. Pieces are added with Match.AddBox and Match.AddBall. The caster aims with
 * Host.AimAt and triggers a power with Host.Block or jump input. Time is then advanced while
 * positions, velocities, health and colliders are checked. Several tests also check that point end
 * puts the map back and that the linked challenges count.
 */
using System.Linq;
using TordeMex.Challenges;
using TordeMex.Elements;
using UnityEngine;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>Block, jump and stance element cards: the Earth, Air and Void powers on the map.</summary>
    [Collection("Plugin")]
    public class PowerTests
    {
        public PowerTests()
        {
            Host.NewMatch();
        }

        [Fact]
        public void TectonicGripDragsThePieceUnderTheCursorUntilPointEnd()
        {
            ChallengeState.RPC_Sync(true, 0);
            // The rock is a 2 × 2 box centred at (0, 3). Grabbing it at (0.5, 3) puts the grip
            // half a unit right of centre.
            GameObject rock = Match.AddBox("Rock", 0f, 3f, 2f, 2f);
            Player[] p = Host.Armed(new[] { "Tectonic Grip" }, (0, -10f), (1, 10f));
            Host.AimAt(p[0], 0.5f, 3f);
            Host.Block(p[0]);
            Host.AimAt(p[0], 4.5f, 6f);
            Host.Run(0.2f);
            // The aim moves to (4.5, 6), and the rock follows so that the same offset holds: its
            // centre lands at (4, 6).
            Assert.Equal(new Vector2(4f, 6f), (Vector2)rock.transform.position);
            Host.Kill(p[1], p[0]);
            Assert.Equal(1, p[0].GetComponent<ChallengeTracker>().Progress(ChallengeId.Landslide));
            // By now the rock no longer follows the aim and stays where it was dropped.
            Host.Run(1f);
            Host.AimAt(p[0], -5f, 6f);
            Host.Run(0.2f);
            Assert.Equal(new Vector2(4f, 6f), (Vector2)rock.transform.position);

            Match.PointEnd();
            // PointEnd puts the rock back at its starting spot in the same call, with no frames
            // run.
            Assert.Equal(new Vector2(0f, 3f), (Vector2)rock.transform.position);

            // Another machine's drag arrives as moves that this copy smooths toward.
            MapPieces.RPC_Move(MapPieces.PathOf(rock.transform), 2f, 3f);
            // One frame after a remote move to x 2, the rock is halfway there, at 1. It has about
            // reached 2 after 0.3 s.
            Host.Run(Host.Frame);
            Assert.Equal(1f, rock.transform.position.x, 3);
            Host.Run(0.3f);
            Assert.Equal(2f, rock.transform.position.x, 1);
        }

        [Fact]
        public void RaiseEarthMakesAPlatformToStandOnThatShakesInPlaceAndCrumbles()
        {
            Player[] p = Host.Armed(new[] { "Raise Earth" }, (0, -10f), (1, 3f));
            Host.AimAt(p[0], 3f, 4f);
            Host.Block(p[0]);
            EarthPlatform platform = Object.FindObjectsOfType<EarthPlatform>().Single();
            // The platform's collider is 4 wide and 0.8 tall, centred on the aim point (3, 4).
            Assert.Equal(new Vector2(4f, 0.8f), platform.GetComponent<BoxCollider2D>().size);

            p[1].transform.position = new Vector3(3f, 6f, 0f);
            Host.Run(1f);
            Assert.True(p[1].data.isGrounded);
            // p[1] comes to rest at the platform's top (4 + 0.4) plus 0.5.
            Assert.Equal(4.4f + 0.5f, p[1].transform.position.y, 1);

            // 4.7 s in, the platform may shake but is still within 0.1 of where it was raised. By
            // 5.0 s its collider is off, and by 6.3 s it is gone.
            Host.Run(3.7f);
            Assert.True(Vector2.Distance(platform.transform.position, new Vector2(3f, 4f)) < 0.1f);
            Host.Run(0.3f);
            Assert.False(platform.GetComponent<BoxCollider2D>().enabled);
            Host.Run(1.3f);
            Assert.Empty(Object.FindObjectsOfType<EarthPlatform>());
        }

        [Fact]
        public void StoneSkinCutsDamageWhileStillAndNotWhileMoving()
        {
            // Here p[0] is the team 1 card holder at x 5, and p[1] shoots it from x -5.
            Player[] p = Host.Armed(new[] { "Stone Skin" }, (1, 5f), (0, -5f));
            Host.Run(0.8f);
            Host.Shoot(p[1], 5f, 0.5f);
            // After standing still for 0.8 s, the hit costs 55 × 0.6 = 33, a 40% cut.
            Assert.Equal(100f - 55f * 0.6f, p[0].data.health, 2);

            p[0].data.input.move = 1f;
            Host.Run(0.1f);
            Host.Shoot(p[1], p[0].transform.position.x + 3f, 0.5f);
            // Moving removes the cut, so the same shot costs the full 55.
            Assert.Equal(100f - 55f * 0.6f - 55f, p[0].data.health, 2);

            // Stone again only after a full second standing still.
            p[0].data.input.move = 0f;
            p[0].data.health = 100f;
            Host.Run(0.5f);
            Host.Shoot(p[1], p[0].transform.position.x + 3f, 0.5f);
            Assert.Equal(100f - 55f, p[0].data.health, 2);
        }

        [Fact]
        public void SkywardFliesOnFuelThenGlidesAndRefillsOnLanding()
        {
            Player[] p = Host.Armed(new[] { "Skyward" }, (0, 0f));
            p[0].data.input.holdJump = true;
            // Each physics step sets the climb (or caps the fall), then the body's gravity acts.
            Host.Run(1f);
            // Holding jump climbs at 10 to 11 units a second.
            Assert.InRange(p[0].data.playerVel.Velocity.y, 10f, 11f);
            // By 3.5 s the fuel is gone and the fall is capped: the next second drops between 3
            // and 3.7 units.
            Host.Run(2.5f);
            float fallingFrom = p[0].transform.position.y;
            Host.Run(1f);
            Assert.InRange(fallingFrom - p[0].transform.position.y, 3f, 3.7f);
            p[0].data.input.holdJump = false;
            // Letting go and landing refills the fuel, so a new hold climbs at the same rate.
            Host.Run(4f);
            Assert.True(p[0].data.isGrounded);
            p[0].data.input.holdJump = true;
            Host.Run(1f);
            Assert.InRange(p[0].data.playerVel.Velocity.y, 10f, 11f);
        }

        [Fact]
        public void GaleThrowHoldsALooseBodyAndThrowsItAcrossTheMapForASnipe()
        {
            ChallengeState.RPC_Sync(true, 0);
            // The ball sits at (-20, 0.5) with radius 0.5. Aiming at (-20, 1) grabs it, and aiming
            // at 2.3 lifts it above 1.5.
            GameObject ball = Match.AddBall("Ball", -20f, 0.5f, 0.5f);
            Player[] p = Host.Armed(new[] { "Gale Throw" }, (0, -25f), (1, 25f));
            Host.AimAt(p[0], -20f, 1f);
            Host.Block(p[0]);
            Host.AimAt(p[0], -20f, 2.3f);
            Host.Run(0.7f);
            Assert.True(ball.transform.position.y > 1.5f);
            // Sweeping the aim 15 units right over 15 frames flings the ball. It crosses the map
            // past x 20 within a second, which logs a snipe and completes the Snipe challenge.
            for (int i = 1; i <= 15; i++)
            {
                Host.AimAt(p[0], -20f + i, 2.3f);
                Host.Run(Host.Frame);
            }
            Host.Run(1f);
            Assert.True(ball.transform.position.x > 20f);
            Assert.True(Host.Logged("Moment: SNIPED!"));
            Assert.True(p[0].GetComponent<ChallengeTracker>().Done(ChallengeId.Snipe));
        }

        [Fact]
        public void GaleThrowLetsTheBodyFallWhenTheCasterDiesMidHold()
        {
            GameObject ball = Match.AddBall("Ball", -20f, 0.5f, 0.5f);
            Player[] p = Host.Armed(new[] { "Gale Throw" }, (0, -25f), (1, 25f));
            Host.AimAt(p[0], -20f, 1f);
            Host.Block(p[0]);
            Host.AimAt(p[0], -20f, 4f);
            Host.Run(0.4f);
            Assert.True(ball.transform.position.y > 2f);
            // The caster dies while still holding, and the ball drops back to its resting height
            // of 0.5.
            Host.Kill(p[0], p[1]);
            Host.Run(1f);
            Assert.Equal(0.5f, ball.transform.position.y, 1);
        }

        [Fact]
        public void UpdraftLaunchesNearbyEnemiesOnAJump()
        {
            Player[] p = Host.Armed(new[] { "Updraft" }, (0, 0f), (1, 3f), (1, 8f));
            p[0].data.input.tapJump = true;
            Host.Run(Host.Frame * 2);
            // The gust launches p[1], three units away, at 21 to 22 up. p[2], eight units away,
            // gets nothing.
            Assert.InRange(p[1].data.playerVel.Velocity.y, 21f, 22f);
            Assert.Equal(0f, p[2].data.playerVel.Velocity.y, 1);

            // A second jump within 0.35 s sends no gust; one after it does.
            Host.Run(0.1f);
            p[0].data.input.tapJump = true;
            Host.Run(Host.Frame * 2);
            // p[1]'s velocity has decayed below 20, so the early second jump added no gust.
            Assert.True(p[1].data.playerVel.Velocity.y < 20f);
            // 0.3 s after the first jump is past 0.35 s once this third jump lands, so it gusts
            // again.
            Host.Run(0.2f);
            p[0].data.input.tapJump = true;
            Host.Run(Host.Frame);
            Assert.InRange(p[1].data.playerVel.Velocity.y, 21f, 22f);
        }

        [Fact]
        public void UnmakeErasesThePieceUnderAnEnemyWhoFallsAndItReturnsAtPointEnd()
        {
            ChallengeState.RPC_Sync(true, 0);
            // The ledge is a 4 × 1 box at (10, 3). p[1] is dropped onto it and is grounded before
            // the power is used.
            GameObject ledge = Match.AddBox("Ledge", 10f, 3f, 4f, 1f);
            Player[] p = Host.Armed(new[] { "Unmake", "Into the Void" }, (0, -10f), (1, 0f));
            p[1].transform.position = new Vector3(10f, 4f, 0f);
            Host.Run(0.3f);
            Assert.True(p[1].data.isGrounded);
            Host.AimAt(p[0], 10f, 3f);
            Host.Block(p[0]);
            Host.Run(1f);
            Assert.False(ledge.activeSelf);
            Assert.True(p[1].transform.position.y < 3f);
            // p[1] dies with no killer after falling. IntoTheVoid is still credited to p[0], who
            // erased the piece under it.
            Host.Kill(p[1], null);
            Assert.True(p[0].GetComponent<ChallengeTracker>().Done(ChallengeId.IntoTheVoid));

            Match.PointEnd();
            Host.Run(0.1f);
            Assert.True(ledge.activeSelf);

            // A piece still collapsing when the point ends comes back at its full size.
            Match.PointStart();
            // Four seconds into the new point the block can be used again. PointEnd comes one
            // frame after that block, while the ledge is still collapsing, and the ledge's scale
            // must be back to one.
            Host.Run(4f);
            Host.Block(p[0]);
            Match.PointEnd();
            Host.Run(Host.Frame);
            Assert.Equal(Vector3.one, ledge.transform.localScale);
        }
    }
}
