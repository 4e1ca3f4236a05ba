/*
 * Four looping reward animations, each a RewardArt subclass that creates its Image pieces in
 * BuildMotif and then places and tints them in AnimateMotif. HitStreakArt, TrickShotArt and
 * CrowdControlArt work out each frame only from the Cycle and T values, with no state carried
 * between frames. BounceLordArt instead moves a bullet by its velocity times dt, and it keeps a
 * sampled trail and a ring of bounce flashes from frame to frame. BuildMotif must run before
 * AnimateMotif, because the animation indexes the lists that BuildMotif fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    /// <summary>
    /// Pips and their glows live in two parallel lists that are indexed together, so both must hold
    /// five entries in the same order.
    /// </summary>
    internal class HitStreakArt : RewardArt
    {
        private Image flare;
        private readonly List<Image> pips = new List<Image>();
        private readonly List<Image> pipGlow = new List<Image>();
        /// <summary>
        /// Created with a null sprite and stretched to 0.25 by 0.03 when placed, so it reads as a
        /// thin streak rather than a dot.
        /// </summary>
        private Image shot;

        protected override Color Accent => new Color(1f, 0.6f, 0.15f);

        protected override void BuildMotif()
        {
            flare = Img(ArtSprites.SoftCircle, Accent);
            // Each index adds one glow and one pip, which keeps pipGlow[i] and pips[i] aligned for
            // AnimateMotif.
            for (int i = 0; i < 5; i++)
            {
                pipGlow.Add(Img(ArtSprites.SoftCircle, Gold));
                pips.Add(Img(ArtSprites.SolidCircle, Gold));
            }
            shot = Img(null, Color.white);
        }

        protected override void AnimateMotif(float dt)
        {
            // Pips fill one by one as shots land, then the full meter flares.
            float cyc = Cycle(2.6f);
            // One pip lights per 0.13 of the cycle. For example, cyc = 0.3 gives floor(2.31) = 2
            // lit pips. The count reaches 5 around cyc 0.65, which is also where celebrate turns
            // true, and Min holds it at 5 after that.
            int filled = Mathf.Min(5, Mathf.FloorToInt(cyc / 0.13f));
            bool celebrate = cyc >= 0.65f;
            for (int i = 0; i < 5; i++)
            {
                // Pips sit 0.3 apart, running from -0.6 to 0.6, so the row is centred on zero.
                float x = -0.6f + i * 0.3f;
                bool lit = i < filled;
                // The celebration swell uses T rather than cyc, so the pips pulse by up to 15%
                // while the meter stays full.
                float swell = celebrate ? 1f + 0.15f * Mathf.Sin(T * 14f) : 1f;
                Place(pips[i], x, 0f, 0.17f * swell, 0.17f * swell);
                Tint(pips[i], lit ? Gold : new Color(0.4f, 0.3f, 0.2f), lit ? 1f : 0.4f);
                Place(pipGlow[i], x, 0f, 0.45f, 0.45f);
                // Unlit glows have zero alpha. Lit glows double from 0.35 to 0.7 during the
                // celebration.
                Tint(pipGlow[i], Gold, lit ? (celebrate ? 0.7f : 0.35f) : 0f);
            }

            // Shot flying into the next pip.
            float into = Mathf.Repeat(cyc / 0.13f, 1f);
            // into is the fraction of the current 0.13 slot, and it restarts at 0 each time filled
            // goes up, so every shot starts over from the left. The shot is hidden once the
            // celebration starts or all five pips are lit.
            bool flying = !celebrate && filled < 5;
            // The target is the next unlit pip. For example, filled = 2 gives tx = -0.6 + 0.6 = 0.
            float tx = -0.6f + filled * 0.3f;
            // As into goes from 0 to 1, the shot moves from x = -1.3 to just short of the target,
            // drops from height 0.3 to 0, and the last argument eases from -15 to 0.
            Place(shot, Mathf.Lerp(-1.2f, tx, into) - 0.1f, 0.3f * (1f - into), 0.25f, 0.03f,
                -15f * (1f - into));
            Tint(shot, Color.white, flying ? 0.9f : 0f);

            // f is the progress through the 0.65 to 0.9 window. Over it the flare widens from 0.6
            // to 2.2 and grows from 0.4 to 1.0 tall, while its alpha falls from 0.8 to 0.
            float f = Span(cyc, 0.65f, 0.9f);
            Place(flare, 0f, 0f, 0.6f + f * 1.6f, 0.4f + f * 0.6f);
            Tint(flare, Accent, celebrate ? (1f - f) * 0.8f : 0f);
        }
    }

    /// <summary>
    /// The bullet here has a real position and velocity advanced by dt, so its path depends on
    /// frame timing rather than on a cycle value.
    /// </summary>
    internal class BounceLordArt : RewardArt
    {
        private readonly List<Image> walls = new List<Image>();
        private readonly List<Image> trail = new List<Image>();
        private readonly List<Image> flashes = new List<Image>();
        private Image bullet;
        private Vector2 pos = new Vector2(-0.3f, -0.2f);
        private Vector2 vel = new Vector2(1.1f, 0.8f);
        /// <summary>
        /// history[0] is the newest sample. Each sample is taken only after more than 0.03 of
        /// accumulated dt, so the 14 slots cover a bit over 0.42.
        /// </summary>
        private readonly Vector2[] history = new Vector2[14];
        private float sample;
        /// <summary>
        /// Ages start at 9, well past the 0.3 fade, so no flash shows before the first bounce.
        /// </summary>
        private readonly float[] flashAge = { 9f, 9f, 9f };
        private readonly Vector2[] flashPos = new Vector2[3];
        /// <summary>
        /// Ring index over the three flash slots. Each bounce moves to the next slot and overwrites
        /// the oldest flash.
        /// </summary>
        private int flashIndex;
        private const float Box = 0.55f;

        protected override Color Accent => new Color(0.85f, 0.9f, 1f);

        protected override void BuildMotif()
        {
            for (int i = 0; i < 4; i++) walls.Add(Img(null, new Color(1f, 1f, 1f, 0.35f)));
            for (int i = 0; i < history.Length; i++)
            {
                trail.Add(Img(ArtSprites.SolidCircle, Gold));
                // Seeding every slot with the start position keeps the trail stacked on the
                // bullet. Otherwise the unseeded Vector2 defaults would draw dots at the origin
                // until samples arrive.
                history[i] = pos;
            }
            for (int i = 0; i < 3; i++) flashes.Add(Img(ArtSprites.SoftCircle, Color.white));
            bullet = Img(ArtSprites.SolidCircle, Color.white);
        }

        protected override void AnimateMotif(float dt)
        {
            // An arena with the bullet pinging off the walls.
            Place(walls[0], 0f, Box + 0.02f, (Box + 0.04f) * 2f, 0.04f);
            // Each wall is centred 0.02 beyond Box and is 0.04 thick, so its inner face sits on
            // the ±Box limit the bullet is clamped to.
            Place(walls[1], 0f, -Box - 0.02f, (Box + 0.04f) * 2f, 0.04f);
            Place(walls[2], -Box - 0.02f, 0f, 0.04f, (Box + 0.04f) * 2f);
            Place(walls[3], Box + 0.02f, 0f, 0.04f, (Box + 0.04f) * 2f);

            pos += vel * dt;
            // On crossing ±Box, the velocity on that axis flips and the position is clamped back
            // onto the wall, so a large dt cannot leave the bullet outside. For example, x = 0.58
            // becomes 0.55, now moving left. A corner hit passes both checks and fires two flashes
            // in one frame.
            if (Mathf.Abs(pos.x) > Box) { vel.x = -vel.x; pos.x = Mathf.Sign(pos.x) * Box; Flash(); }
            if (Mathf.Abs(pos.y) > Box) { vel.y = -vel.y; pos.y = Mathf.Sign(pos.y) * Box; Flash(); }

            sample += dt;
            // Samples are taken on a timer rather than every frame, at most one per frame.
            // Resetting to zero throws away whatever time went past 0.03.
            if (sample > 0.03f)
            {
                sample = 0f;
                // Copying runs from the end backwards so each slot is read before it is
                // overwritten, and the oldest sample drops off.
                for (int i = history.Length - 1; i > 0; i--) history[i] = history[i - 1];
                history[0] = pos;
            }
            for (int i = 0; i < trail.Count; i++)
            {
                // k runs from 1 for the newest sample down to 1/14 for the oldest. Size shrinks
                // from 0.09 to about 0.025, and alpha falls from 0.8 to about 0.06.
                float k = 1f - (float)i / trail.Count;
                Place(trail[i], history[i].x, history[i].y, 0.07f * k + 0.02f, 0.07f * k + 0.02f);
                Tint(trail[i], Gold, k * 0.8f);
            }
            Place(bullet, pos.x, pos.y, 0.11f, 0.11f);

            for (int i = 0; i < 3; i++)
            {
                flashAge[i] += dt;
                // Each flash grows from 0.15 to 0.55 and fades out over 0.3 of its age. It then
                // stays at alpha 0 until Flash reuses the slot.
                float k = Mathf.Clamp01(flashAge[i] / 0.3f);
                Place(flashes[i], flashPos[i].x, flashPos[i].y, 0.15f + k * 0.4f, 0.15f + k * 0.4f);
                Tint(flashes[i], Color.white, 1f - k);
            }
        }

        /// <summary>
        /// Called once per bounced axis. It claims the next ring slot, stores the clamped bounce
        /// position there and restarts that slot's age at zero.
        /// </summary>
        private void Flash()
        {
            flashIndex = (flashIndex + 1) % 3;
            flashAge[flashIndex] = 0f;
            flashPos[flashIndex] = pos;
        }
    }

    internal class TrickShotArt : RewardArt
    {
        private readonly List<Image> dots = new List<Image>();
        private readonly List<Image> walls = new List<Image>();
        private Image bullet;
        private Image target;
        private Image targetRing;
        private Image burst;

        protected override Color Accent => new Color(1f, 0.45f, 0.85f);

        // Off the top wall, off the bottom wall, then into the target.
        private static readonly Vector2[] Path =
        {
            new Vector2(-0.75f, -0.5f),   // start
            new Vector2(-0.1f, 0.55f),    // the top wall
            new Vector2(0.45f, -0.45f),   // the bottom wall
            new Vector2(0.7f, 0.35f),     // the target
        };

        protected override void BuildMotif()
        {
            walls.Add(Img(null, new Color(1f, 1f, 1f, 0.5f)));   // top wall
            walls.Add(Img(null, new Color(1f, 1f, 1f, 0.5f)));   // bottom wall
            // The 24 dots mark the whole path in advance. AnimateMotif brightens them as the
            // bullet passes.
            for (int i = 0; i < 24; i++) dots.Add(Img(ArtSprites.SolidCircle, Accent));
            targetRing = Img(ArtSprites.Ring, new Color(1f, 0.35f, 0.35f));
            target = Img(ArtSprites.SolidCircle, new Color(1f, 0.35f, 0.35f));
            burst = Img(ArtSprites.SoftCircle, Color.white);
            bullet = Img(ArtSprites.SolidCircle, Color.white);
        }

        /// <summary>
        /// Maps k in [0, 1] onto the three Path segments, each getting an equal share of k
        /// regardless of its length. The segment index is clamped to 2, so k = 1 gives Path[3]
        /// instead of reading past the end. For example, k = 0.5 gives a = 1.5, halfway between the
        /// top and bottom bounce points.
        /// </summary>
        private static Vector2 At(float k)
        {
            float a = k * 3f;
            int seg = Mathf.Min(2, Mathf.FloorToInt(a));
            return Vector2.Lerp(Path[seg], Path[seg + 1], a - seg);
        }

        protected override void AnimateMotif(float dt)
        {
            // Each wall sits 0.05 beyond its bounce point, on the far side from the path, so the
            // bullet turns just before reaching it.
            Place(walls[0], Path[1].x, Path[1].y + 0.05f, 0.4f, 0.04f);
            Place(walls[1], Path[2].x, Path[2].y - 0.05f, 0.4f, 0.04f);

            float cycle = Cycle(2.4f);
            // fly is the progress through the 0.1 to 0.65 window. It serves as the path parameter
            // both for the bullet and for deciding which dots are lit.
            float fly = Span(cycle, 0.1f, 0.65f);

            for (int i = 0; i < dots.Count; i++)
            {
                // Dots are spread from k = 0 to k = 1 inclusive by dividing by 23. A dot lights
                // once fly reaches it, so the lit stretch follows the bullet.
                float k = (float)i / (dots.Count - 1);
                Vector2 p = At(k);
                Place(dots[i], p.x, p.y, 0.035f, 0.035f);
                Tint(dots[i], Accent, k <= fly ? 0.9f : 0.2f);
            }

            Vector2 bp = At(fly);
            Place(bullet, bp.x, bp.y, 0.1f, 0.1f);
            // The bullet shows from 0.1 up to 0.66. That is 0.01 past the hit at 0.65, when fly
            // has reached the end of its window and the bullet sits on the target.
            Tint(bullet, Color.white, cycle >= 0.1f && cycle < 0.66f ? 1f : 0f);

            // The completed shot: the target shrinks, a burst flashes on it.
            bool hit = cycle >= 0.65f;
            // After the hit, the ring shrinks from 0.22 to 0.11 across 0.65 to 0.8. The inner disc
            // is always half the ring's size.
            float r = (hit ? 0.22f * (1f - Span(cycle, 0.65f, 0.8f) * 0.5f) : 0.22f);
            Place(target, Path[3].x, Path[3].y, r * 0.5f, r * 0.5f);
            Place(targetRing, Path[3].x, Path[3].y, r, r);

            float flash = Span(cycle, 0.65f, 0.9f);
            Place(burst, Path[3].x, Path[3].y, 0.2f + flash * 0.8f, 0.2f + flash * 0.8f);
            // The burst grows from 0.2 to 1.0 across the 0.65 to 0.9 window and fades as it grows.
            // It is hidden before the hit.
            Tint(burst, Color.white, hit ? 1f - flash : 0f);
        }
    }

    internal class CrowdControlArt : RewardArt
    {
        private Image zoneGlow;
        private readonly List<Image> zoneRings = new List<Image>();
        private readonly List<Image> enemies = new List<Image>();
        private readonly List<Image> streaks = new List<Image>();
        private Image core;

        protected override Color Accent => new Color(0.7f, 0.3f, 1f);

        protected override void BuildMotif()
        {
            zoneGlow = Img(ArtSprites.SoftCircle, Accent);
            for (int i = 0; i < 2; i++) zoneRings.Add(Img(ArtSprites.Ring, Accent));
            for (int i = 0; i < 2; i++) streaks.Add(Img(null, Accent));
            for (int i = 0; i < 2; i++) enemies.Add(Img(ArtSprites.SolidCircle,
                new Color(0.95f, 0.4f, 0.35f)));
            core = Img(ArtSprites.SolidCircle, new Color(0.1f, 0.03f, 0.18f));
        }

        protected override void AnimateMotif(float dt)
        {
            float cycle = Cycle(2.2f);
            Place(zoneGlow, 0f, 0f, 1.3f, 1.3f);
            Tint(zoneGlow, Accent, 0.35f);

            for (int i = 0; i < zoneRings.Count; i++)
            {
                // Each ring has its own one-unit cycle, with ring 1 passing 0.5 where ring 0
                // passes 0. Each shrinks from 1.2 to 0.2, and its sin(k·π) alpha is zero at both
                // ends of the sweep and peaks at 0.8 halfway.
                float k = Cycle(1f, i * 0.5f);
                float r = Mathf.Lerp(1.2f, 0.2f, k);
                Place(zoneRings[i], 0f, 0f, r, r);
                Tint(zoneRings[i], Accent, Mathf.Sin(k * Mathf.PI) * 0.8f);
            }

            // Both enemies get pulled in, then fade out.
            float push = Span(cycle, 0.15f, 0.55f);
            // Squaring makes the pull start slowly and speed up. For example, a Span value of 0.5
            // becomes 0.25.
            push = push * push;
            // Enemies stay fully opaque until 0.85, then fade to zero across the rest of the
            // cycle.
            float off = cycle > 0.85f ? 1f - Span(cycle, 0.85f, 1f) : 1f;
            for (int s = 0; s < 2; s++)
            {
                float sign = s == 0 ? -1f : 1f;
                // Enemy 0 comes from the left and starts high at y = 0.25. Enemy 1 comes from the
                // right and starts low at y = -0.2. Both stop on y = 0 at x = ±0.12, either side
                // of the core.
                float x = sign * Mathf.Lerp(0.75f, 0.12f, push);
                float y = Mathf.Lerp(s == 0 ? 0.25f : -0.2f, 0f, push);
                // After 0.55, each enemy becomes 0.8 times as wide and 1.25 times as tall.
                // Dividing by squash keeps width times height at 0.22².
                float squash = cycle > 0.55f ? 0.8f : 1f;
                Place(enemies[s], x, y, 0.22f * squash, 0.22f / squash);
                Tint(enemies[s], new Color(0.95f, 0.4f, 0.35f), off);

                // Streaks shorten from 0.55 to 0.05 as push grows. The offset 0.11 + len / 2
                // starts each streak at the enemy's outer edge, since 0.11 is half the 0.22 enemy
                // size.
                float len = (1f - push) * 0.5f + 0.05f;
                Place(streaks[s], x + sign * (0.11f + len / 2f), y, len, 0.03f);
                Tint(streaks[s], Accent, cycle > 0.15f && cycle < 0.55f ? 0.7f : 0f);
            }

            // The core pulses by ±10% on T, independent of the 2.2 cycle.
            float beat = 1f + 0.1f * Mathf.Sin(T * 8f);
            Place(core, 0f, 0f, 0.16f * beat, 0.16f * beat);
        }
    }
}
