/*
 * Perk card animations that loop without end. Each class creates its UI images once in Build (or
 * BuildMotif for IntoTheVoidArt), then places and tints them again on every Animate call. Most
 * motion comes from T or a repeating Cycle phase. Shards, speed lines, motes and sparkles also
 * keep per-item state between frames, advanced by dt or re-rolled at random. Animate reads fields
 * that only Build fills, so Build has to run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    // INTO THE VOID
    internal class IntoTheVoidArt : RewardArt
    {
        private Image platform, hero, hole, holeEdge;

        protected override Color Accent => new Color(0.5f, 0.2f, 0.85f);

        protected override void BuildMotif()
        {
            holeEdge = Img(ArtSprites.SoftCircle, Accent);
            hole = Img(ArtSprites.SolidCircle, new Color(0.04f, 0, 0.08f));
            platform = Img(null, new Color(0.45f, 0.4f, 0.5f));
            hero = Img(ArtSprites.SolidCircle, new Color(1f, 0.8f, 0.4f));
        }

        protected override void AnimateMotif(float dt)
        {
            // 0 stand on platform, 0.25-0.35 platform shrinks away,
            // 0.35-0.7 hero falls into the void, 0.92-1 new platform fades in
            float p = Cycle(2.6f);
            // The pulse swings the void between 0.92 and 1.08 of its size. Both the rim and the
            // hole use it so they breathe together.
            float pulse = 1f + 0.08f * Mathf.Sin(T * 4f);

            Place(holeEdge, 0, -0.45f, 0.75f * pulse, 0.4f * pulse, 0);
            Tint(holeEdge, Accent, 0.7f);
            Place(hole, 0, -0.45f, 0.5f * pulse, 0.22f * pulse, 0);

            // old platform; from 0.92 nothing is shrunk, so the new one fades in at full size
            float pOut = p < 0.92f ? Span(p, 0.25f, 0.35f) : 0f;
            // The shrink factor (1 - pOut) scales width and height together. The platform
            // collapses toward its centre instead of sliding away.
            Place(platform, 0, 0.25f, 0.8f * (1f - pOut), 0.1f * (1f - pOut), 0);
            // Before 0.92 the alpha follows the shrink, so a shrunken platform is also faded out.
            // From 0.92 a second ramp runs the alpha back up to 1 and reads as a new platform
            // arriving.
            Tint(platform, new Color(0.45f, 0.4f, 0.5f), p < 0.92f ? (1f - pOut) : Span(p, 0.92f, 1f));

            // hero
            float pIn = Span(p, 0.35f, 0.7f);
            // Squaring pIn makes the fall speed up like gravity. At pIn 0.5 the hero has dropped
            // only a quarter of the 0.87 distance (y = 0.2025), and the other three quarters come
            // in the second half.
            float y = Mathf.Lerp(0.42f, -0.45f, pIn * pIn);
            // The shrink to zero starts at 0.6, before the fall ends at 0.7. The hero is vanishing
            // as it reaches the hole at y -0.45.
            float size = 0.24f * (1f - Span(p, 0.6f, 0.75f));
            // Height grows up to 1.4 times the width as pIn rises, stretching the falling hero.
            // The rotation reaches 200 degrees at the bottom.
            Place(hero, 0, y, size, size * (1f + pIn * 0.4f), pIn * 200f);
            // The hero is fully hidden from 0.75 to 0.92. It shows again after 0.92, as the new
            // platform fades in, ready for the next loop.
            Tint(hero, new Color(1f, 0.8f, 0.4f), p < 0.75f || p > 0.92f ? 1f : 0f);
        }
    }

    // GRAVITY CRUSH
    internal class GravityCrushArt : CardArtAnimator
    {
        /// <summary>
        /// Mutable state for one shard spiralling inward. Angle is in radians, Rotation and Spin
        /// are in degrees, and Animate advances all of them every frame.
        /// </summary>
        private class Shard
        {
            public Image Image;
            public float Angle, Distance, Speed, Spin;
            public float Size, Rotation;
            public Color Color;
        }
        /// <summary>
        /// ShardCount sets how many shards Build creates. RingCount sets how many rings are
        /// staggered across one RingPeriod of collapse.
        /// </summary>
        private const int ShardCount = 18;
        private const int RingCount = 3;
        private const float RingPeriod = 1.4f;

        private readonly List<Shard> shards = new List<Shard>();
        private readonly List<Image> rings = new List<Image>();
        private Image haze, core, coreGlow;
        private static readonly Color[] Purples = { new Color(0.62f, 0.28f, 1f), new Color(0.85f, 0.35f, 1f), new Color(0.45f, 0.2f, 0.85f), new Color(1f, 0.45f, 0.95f) };

        protected override void Build()
        {
            haze = Img(ArtSprites.SoftCircle, new Color(0.45f, 0.15f, 0.8f, 0.55f));
            for (int i = 0; i < RingCount; i++) rings.Add(Img(ArtSprites.Ring, Purples[1]));
            for (int i = 0; i < ShardCount; i++)
            {
                Shard s = new Shard { Image = Img(i % 3 == 0 ? ArtSprites.SolidCircle : ArtSprites.Shard, Color.white) };
                // The first distances are spread between 0.2 and 1.25, so shards start mid-flight
                // instead of all arriving together. Later respawns use the 1.05–1.3 outer band.
                Respawn(s, UnityEngine.Random.Range(0.2f, 1.25f));
                shards.Add(s);
            }
            coreGlow = Img(ArtSprites.SoftCircle, new Color(0.95f, 0.45f, 1f, 0.9f));
            core = Img(ArtSprites.SolidCircle, new Color(0.08f, 0.02f, 0.15f, 1f));
        }

        private void Respawn(Shard s, float distance)
        {
            s.Angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
            s.Distance = distance;
            s.Speed = UnityEngine.Random.Range(0.25f, 0.45f);
            s.Spin = UnityEngine.Random.Range(-400f, 400f);
            s.Size = UnityEngine.Random.Range(0.08f, 0.16f);
            s.Rotation = UnityEngine.Random.Range(0f, 360f);
            s.Color = Purples[UnityEngine.Random.Range(0, Purples.Length)];
        }

        protected override void Animate(float dt)
        {
            Place(haze, 0, 0, 2.4f, 2.4f, 0);

            // rings collapse inward on a loop
            for (int i = 0; i < rings.Count; i++)
            {
                // The offset i / rings.Count spreads the three rings at phases 0, 1/3 and 2/3, so
                // one ring starts collapsing every RingPeriod / 3 seconds.
                float p = Cycle(RingPeriod, (float)i / rings.Count);
                // With p squared, a ring shrinks slowly at first and then rushes inward. It goes
                // from size 2.4 down to 0.3.
                float s = Mathf.Lerp(1.2f, 0.15f, p * p) * 2f;
                Place(rings[i], 0, 0, s, s, 0);
                // Sine of p·π is 0 at both ends of the cycle. A ring is invisible at the moment it
                // jumps from small back to large.
                Tint(rings[i], Purples[1], Mathf.Sin(p * Mathf.PI) * 0.85f);
            }

            // shards hurtle toward the core and speed up as they fall
            foreach (Shard s in shards)
            {
                // Speed-up is the inverse of distance, floored at 0.12. At distance 1 acc is 1,
                // and at 0.12 or closer it tops out near 8.33, so a shard ends up moving over
                // eight times faster than when it started.
                float acc = 1f / Mathf.Max(0.12f, s.Distance);
                // At Speed 0.35 and distance 1, a shard moves inward 0.35 × 1 × 0.35 ≈ 0.12 units
                // per second.
                s.Distance -= s.Speed * acc * 0.35f * dt;
                // Orbit speed rises with acc too (0.6 + 0.45·acc rad/s), so shards swirl faster as
                // they close in.
                s.Angle += (0.6f + 0.45f * acc) * dt;
                s.Rotation += s.Spin * acc * 0.30f * dt;
                // The shard is swallowed at 0.06 and reset to the outer band. The continue skips
                // placing it this frame, and the next frame draws it at its new position.
                if (s.Distance <= 0.06f) { Respawn(s, UnityEngine.Random.Range(1.05f, 1.3f)); continue; }
                float k = Mathf.Clamp01(s.Distance / 0.35f);              // shrink as it reaches the core
                float size = s.Size * Mathf.Lerp(0.25f, 1f, k);
                Place(s.Image, Mathf.Cos(s.Angle) * s.Distance, Mathf.Sin(s.Angle) * s.Distance, size, size * 1.6f, s.Rotation);
                // The first factor rises as distance drops below 1.3, so shards respawned at
                // 1.05–1.3 fade in instead of popping. The second factor dims them to 0.3 near the
                // core.
                Tint(s.Image, s.Color, Span(1.3f - s.Distance, 0f, 0.25f) * Mathf.Lerp(0.3f, 1f, k));
            }

            // the core itself: a small pulsing black hole
            float cp = 1f + 0.12f * Mathf.Sin(T * 7f) + 0.06f * Mathf.Sin(T * 17f);
            // Two sines at different rates make the core pulse unevenly, between about 0.82 and
            // 1.18 of its base size.
            Place(core, 0, 0, 0.32f * cp, 0.32f * cp, 0);
            Place(coreGlow, 0, 0, 0.95f * cp, 0.95f * cp, 0);
            Tint(coreGlow, new Color(0.95f, 0.45f, 1f), 0.7f + 0.25f * Mathf.Sin(T * 7f));
        }
    }

    // CLUTCH
    internal class ClutchArt : CardArtAnimator
    {
        private Image glow, core, barBack, barFill;
        private readonly List<Image> waves = new List<Image>();
        private static readonly Color Red = new Color(1f, 0.22f, 0.2f);
        private static readonly Color Green = new Color(0.3f, 1f, 0.45f);

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, Red);
            for (int i = 0; i < 2; i++) waves.Add(Img(ArtSprites.Ring, Red));
            core = Img(ArtSprites.SolidCircle, Red);
            barBack = Img(null, new Color(0.1f, 0.05f, 0.05f, 0.9f));
            barFill = Img(null, Red);
        }

        protected override void Animate(float dt)
        {
            // one heartbeat per cycle
            float p = Cycle(0.9f);
            // Two Gaussian bumps form a double heartbeat. At p = 0 the first peak gives beat ≈ 1,
            // and at p = 0.18 the second gives ≈ 0.7. The narrow 0.002 width keeps each thump
            // short.
            float beat = Mathf.Exp(-p * p / 0.002f) + 0.7f * Mathf.Exp(-(p - 0.18f) * (p - 0.18f) / 0.002f);
            Place(glow, 0, 0.1f, 1.6f + 0.3f * beat, 1.6f + 0.3f * beat, 0);
            Tint(glow, Red, 0.35f + 0.3f * beat);
            Place(core, 0, 0.1f, 0.5f * (1f + 0.25f * beat), 0.5f * (1f + 0.25f * beat), 0);
            for (int i = 0; i < waves.Count; i++)
            {
                // Wave i is delayed by i × 0.18, so the second ring starts at the second heartbeat
                // peak. Repeat wraps the delayed phase back into 0–1.
                float w = Mathf.Repeat(p - i * 0.18f, 1f);
                float s = Mathf.Lerp(0.5f, 1.9f, w);
                Place(waves[i], 0, 0.1f, s, s, 0);
                Tint(waves[i], Red, (1f - w) * 0.8f);
            }

            // the loop timer; it sits nearly empty flashing red, then fills up and turns green
            float fill = Cycle(3f);
            float barFrac;
            Color barCol;
            float barAlpha = 1f;
            // For the first 60% of the three-second loop the bar holds at 12% and flickers between
            // alpha 0.45 and 1. From 0.6 to 0.72 it grows to full width while the colour blends
            // from red to green.
            if (fill < 0.6f) { barFrac = 0.12f; barCol = Red; barAlpha = 0.45f + 0.55f * Mathf.Abs(Mathf.Sin(T * 10f)); }
            else if (fill < 0.72f) { barFrac = Mathf.Lerp(0.12f, 1f, Span(fill, 0.6f, 0.72f)); barCol = Color.Lerp(Red, Green, Span(fill, 0.6f, 0.72f)); }
            else { barFrac = 1f; barCol = Green; }
            float barW = 1.5f * barFrac;
            Place(barBack, 0, -0.78f, 1.56f, 0.18f, 0);
            // Placing the fill at -0.75 + barW / 2 pins its left edge at -0.75 whatever its width.
            // At barFrac 0.12, barW is 0.18 and the centre is -0.66.
            Place(barFill, -0.75f + barW / 2f, -0.78f, barW, 0.12f, 0);
            Tint(barFill, barCol, barAlpha);
        }
    }

    // THE LAST BULLET
    internal class LastBulletArt : CardArtAnimator
    {
        private Image lastGlow, glow, trail, flash;
        private RectTransform bullet;
        private readonly List<Image> pips = new List<Image>();
        private static readonly Color Gold = new Color(1f, 0.82f, 0.2f);
        private static readonly Color Brass = new Color(0.85f, 0.6f, 0.2f);

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, Gold);
            trail = Img(null, Gold);
            bullet = Group();
            Img(null, Brass, bullet);
            Img(ArtSprites.SolidCircle, Gold, bullet);
            flash = Img(ArtSprites.SoftCircle, Color.white);
            lastGlow = Img(ArtSprites.SoftCircle, Gold);
            for (int i = 0; i < 6; i++) pips.Add(Img(null, Brass));
        }

        protected override void Animate(float dt)
        {
            // the magazine empties, holds on the last bullet, then one bullet
            // flies across and sparks off the far edge
            float p = Cycle(3f);
            Place(glow, 0, 0.1f, 1.8f, 1.8f, 0);
            Tint(glow, Gold, 0.2f);

            // While p < 0.5 the count steps from 6 down to 1. The 5.99 keeps the floor at 5 even
            // at the end of the ramp, so it never skips to 0. Then it holds 1 until 0.65 and drops
            // to 0 when the bullet is fired.
            int remaining = p < 0.5f ? 6 - Mathf.FloorToInt(Span(p, 0f, 0.5f) * 5.99f) : (p < 0.65f ? 1 : 0);
            for (int i = 0; i < pips.Count; i++)
            {
                Place(pips[i], -0.62f + i * 0.25f, -0.72f, 0.13f, 0.32f, 0);
                // Pip 0 turns gold only while it is the last round. Spent pips stay visible at
                // alpha 0.15.
                Tint(pips[i], i == 0 && remaining == 1 ? Gold : Brass, i < remaining ? 1f : 0.15f);
            }
            // The fast pulse under pip 0 only runs while one round is left.
            float lastPulse = remaining == 1 ? 0.6f + 0.4f * Mathf.Sin(T * 16f) : 0f;
            Place(lastGlow, -0.62f, -0.72f, 0.6f, 0.6f, 0);
            Tint(lastGlow, Gold, lastPulse);

            float fly = Span(p, 0.65f, 0.85f);
            // The flight ramp ends at 0.85, but the bullet stays shown until 0.9. It rests at x
            // 1.4 while the trail fades and the flash grows.
            bool flyActive = p >= 0.65f && p < 0.9f;
            float x = Mathf.Lerp(-1.4f, 1.4f, fly * fly);
            Move(bullet, x, 0.15f);
            // Child 0 and child 1 are the brass rectangle and gold circle, in the order Build adds
            // them to the group. Changing that order swaps which piece gets which shape.
            Place((RectTransform)bullet.GetChild(0), -0.08f, 0f, 0.30f, 0.16f, 0);
            Place((RectTransform)bullet.GetChild(1), 0.07f, 0f, 0.18f, 0.16f, 0);
            bullet.gameObject.SetActive(flyActive);

            // The trail grows with distance travelled, from 0 at the start x of -1.4, and is
            // capped at 1.6 units.
            float trailW = Mathf.Min(1.6f, x + 1.4f);
            // The trail is centred so its right edge sits 0.10 behind the bullet's x.
            Place(trail, x - trailW / 2f - 0.10f, 0.15f, trailW, 0.06f, 0);
            Tint(trail, Gold, flyActive ? 0.8f * (1f - Span(p, 0.85f, 0.9f)) : 0f);

            float impact = Span(p, 0.82f, 0.95f);
            // The impact ramp starts at 0.82, a little before the flight ramp ends. The flash at x
            // 1 begins as the bullet reaches the edge, then grows to 1.8 while its alpha falls to
            // 0.
            Place(flash, 1f, 0.15f, 0.4f + impact * 1.4f, 0.4f + impact * 1.4f, 0);
            Tint(flash, Color.white, p > 0.82f ? (1f - impact) * 0.9f : 0f);
        }
    }

    // PARRY GOD
    internal class ParryGodArt : CardArtAnimator
    {
        private readonly List<Image> shots = new List<Image>();
        private readonly List<Image> sparks = new List<Image>();
        /// <summary>
        /// One shot and one spark are built per lane. The y values of these three lanes decide how
        /// many pairs Build creates.
        /// </summary>
        private readonly float[] lanes = { 0.45f, 0f, -0.40f };
        private Image glow, shield, shieldGlow, body;
        private static readonly Color Blue = new Color(0.35f, 0.85f, 1f);

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, Blue);
            body = Img(ArtSprites.SolidCircle, new Color(0.2f, 0.45f, 0.9f));
            shieldGlow = Img(ArtSprites.SoftCircle, Blue);
            shield = Img(ArtSprites.Ring, Blue);
            shield.type = Image.Type.Filled;
            shield.fillMethod = Image.FillMethod.Radial360;
            shield.fillOrigin = (int)Image.Origin360.Right;
            // Only 32% of the ring is drawn, as a radial fill starting at the right, so the shield
            // reads as an arc and not a full circle.
            shield.fillAmount = 0.32f;
            for (int i = 0; i < lanes.Length; i++)
            {
                shots.Add(Img(ArtSprites.SolidCircle, Color.white));
                sparks.Add(Img(ArtSprites.SoftCircle, Color.white));
            } 
        }

        protected override void Animate(float dt)
        {
            Place(glow, -0.2f, 0, 1.6f, 1.6f, 0);
            Tint(glow, Blue, 0.25f);
            Place(body, -0.35f, 0, 0.42f, 0.42f, 0);

            float flash = 0f;
            for (int i = 0; i < shots.Count; i++)
            {
                // each lane: bullet flies at the shield, meets it, and is deflected back outwards
                float p = Cycle(1.5f, i / 3f);
                float lane = lanes[i];
                float x, y; Color col;
                // In the first 45% of its cycle a shot travels from x 1.4 to the contact point 0.3
                // in gold. After that it is blue and flies back out.
                if (p < 0.45f)
                {
                    float t = Span(p, 0f, 0.45f);
                    x = Mathf.Lerp(1.4f, 0.3f, t); y = lane; col = new Color(1f, 0.85f, 0.4f);
                }
                else
                {
                    float t = Span(p, 0.45f, 1f);
                    x = Mathf.Lerp(0.3f, 1.4f, t);
                    // Deflected shots spread away from the middle: upper lanes go up, lower lanes
                    // go down. The middle lane counts as >= 0 and goes up. At t = 1 the shot is
                    // 1.25 from its lane.
                    y = lane + (lane >= 0 ? 1 : -1) * (t * 1.2f + 0.05f);
                    col = Blue;
                }
                Place(shots[i], x, y, 0.13f, 0.13f, 0);
                Tint(shots[i], col, 1f);
                float sp = Span(p, 0.45f, 0.6f);
                Place(sparks[i], 0.30f, lane, 0.2f + sp * 0.6f, 0.2f + sp * 0.6f, 0);
                Tint(sparks[i], Color.white, p >= 0.45f && p < 0.6f ? 1f - sp : 0f);
                // The strongest spark over all lanes drives the shield brightness, so any hit
                // makes it flare.
                if (p >= 0.45f && p < 0.6f) flash = Mathf.Max(flash, 1f - sp);
            }

            // The rotation of 180 × 0.32 = 57.6 degrees is half of the arc's 115.2-degree sweep.
            Place(shield, -0.35f, 0, 1.4f, 1.4f, 180f * 0.32f);
            Tint(shield, Blue, 0.75f + 0.25f * flash);
            Place(shieldGlow, 0.3f, 0, 0.6f, 1.4f, 0);
            Tint(shieldGlow, Blue, 0.15f + 0.5f * flash);
        }
    }

    // HYPE TRAIN
    internal class HypeTrainArt : CardArtAnimator
    {
        private readonly List<Image> lines = new List<Image>();
        /// <summary>
        /// These per-line arrays are sized 12 to match the 12 lines Build creates. Animate indexes
        /// them by the lines list, so the counts must stay the same.
        /// </summary>
        private readonly float[] lineY = new float[12], lineSpeed = new float[12], lineX = new float[12];
        private readonly List<RectTransform> chevrons = new List<RectTransform>();
        private readonly List<Image> pips = new List<Image>();
        private Image glow;
        private static readonly Color Orange = new Color(1f, 0.55f, 0.1f);
        private static readonly Color Yellow = new Color(1f, 0.85f, 0.3f);

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, Orange);
            for (int i = 0; i < 12; i++)
            {
                lines.Add(Img(null, Yellow));
                lineY[i] = UnityEngine.Random.Range(-0.9f, 0.9f);
                lineSpeed[i] = UnityEngine.Random.Range(2f, 3.5f);
                lineX[i] = UnityEngine.Random.Range(-1.5f, 1.5f);
            }
            for (int c = 0; c < 3; c++)
            {
                RectTransform g = Group();
                Img(null, Orange, g);
                Img(null, Orange, g);
                chevrons.Add(g);
            }
            for (int i = 0; i < 5; i++) pips.Add(Img(ArtSprites.SolidCircle, Orange));
        }

        protected override void Animate(float dt)
        {
            Place(glow, 0, 0.1f, 1.8f, 1.4f, 0);
            Tint(glow, Orange, 0.3f + 0.1f * Mathf.Sin(T * 6f));
            for (int i = 0; i < lines.Count; i++)
            {
                lineX[i] -= lineSpeed[i] * dt;
                // A line that leaves past -1.6 comes back at +1.6 with a new height, so the
                // streaks keep coming at different rows.
                if (lineX[i] < -1.6f) { lineX[i] = 1.6f; lineY[i] = UnityEngine.Random.Range(-0.9f, 0.9f); }
                Place(lines[i], lineX[i], lineY[i], 0.5f, 0.025f, 0);
                Tint(lines[i], Yellow, 0.45f);
            }
            for (int c = 0; c < chevrons.Count; c++)
            {
                // Clamping the sine keeps each chevron still and dim for half of each pulse. The c
                // × 0.9 delay makes the pulse ripple from left to right.
                float phase = Mathf.Clamp01(Mathf.Sin(T * 5f - c * 0.9f));
                Move(chevrons[c], -0.45f + c * 0.42f + phase * 0.06f, 0.1f, 0, 0.9f + 0.2f * phase);
                // The two bars sit 0.11 above and below the group centre, tilted -40 and +40
                // degrees, to form the chevron.
                Place((RectTransform)chevrons[c].GetChild(0), 0, 0.11f, 0.36f, 0.1f, -40);
                Place((RectTransform)chevrons[c].GetChild(1), 0, -0.11f, 0.36f, 0.1f, 40);
                foreach (Transform t in chevrons[c]) Tint(t.GetComponent<Image>(), Orange, 0.4f + 0.6f * phase);
            }
            float p = Cycle(3f);
            // A new pip lights every 1/6.5 of the cycle, about 0.46 s. All five are lit from p ≈
            // 0.77, and the Min stops the count at 5 for the rest of the loop.
            int lit = Mathf.Min(5, Mathf.FloorToInt(p * 6.5f));
            bool full = lit >= 5;
            for (int i = 0; i < pips.Count; i++)
            {
                float s = i < lit ? 1f : 0.7f;
                Place(pips[i], -0.5f + i * 0.25f, -0.75f, 0.16f * s, 0.16f * s, 0);
                // Once all five are lit, the pips turn yellow and flicker fast. Unlit pips are
                // drawn smaller and at alpha 0.2.
                Tint(pips[i], full ? Yellow : Orange, i < lit ? (full ? 0.6f + 0.4f * Mathf.Sin(T * 20f) : 1f) : 0.2f);
            }
        }
    }

    // MAIN CHARACTER
    internal class MainCharacterArt : CardArtAnimator
    {
        private readonly List<Image> enemies = new List<Image>();
        private readonly List<Image> sparkles = new List<Image>();
        private readonly Vector2[] sparklePos = new Vector2[7];
        private Image beam, floor, hero;
        private RectTransform crown;
        private static readonly Color Pink = new Color(1f, 0.45f, 0.8f);
        private static readonly Color Gold = new Color(1f, 0.85f, 0.35f);

        protected override void Build()
        {
            beam = Img(ArtSprites.SoftCircle, new Color(1f, 0.8f, 0.95f));
            floor = Img(ArtSprites.SoftCircle, Pink);
            for (int i = 0; i < 3; i++) enemies.Add(Img(ArtSprites.SolidCircle, new Color(0.2f, 0.15f, 0.25f)));
            hero = Img(ArtSprites.SolidCircle, Pink);
            crown = Group();
            for (int i = 0; i < 3; i++) Img(ArtSprites.Shard, Gold, crown);
            for (int i = 0; i < 7; i++)
            {
                sparkles.Add(Img(ArtSprites.Shard, Color.white));
                sparklePos[i] = new Vector2(UnityEngine.Random.Range(-0.9f, 0.9f), UnityEngine.Random.Range(-0.6f, 0.9f));
            }
        }

        protected override void Animate(float dt)
        {
            Place(beam, Mathf.Sin(T * 0.8f) * 0.06f, 0.45f, 0.9f, 2.6f, Mathf.Sin(T * 0.8f) * 6f);
            Tint(beam, new Color(1f, 0.8f, 0.95f), 0.35f);
            Place(floor, 0, -0.45f, 1.2f, 0.3f, 0);
            Tint(floor, Pink, 0.6f);
            for (int i = 0; i < enemies.Count; i++)
            {
                // The three enemies are spaced 2π/3 apart on one orbit. z = sin(ang) acts as
                // depth: a nearer enemy is larger (0.16–0.28), higher and more opaque.
                float ang = T * 1.2f + i * Mathf.PI * 2f / 3f;
                float z = Mathf.Sin(ang);
                float s = 0.22f + 0.06f * z;
                Place(enemies[i], Mathf.Cos(ang) * 0.8f, -0.3f + z * 0.12f, s, s, 0);
                Tint(enemies[i], new Color(0.2f, 0.15f, 0.25f), 0.6f + 0.3f * z);
                // When z > 0, the enemy is moved to sibling index 2, right after beam and floor,
                // which Build creates first, and so below the hero. Otherwise it is made the last
                // sibling and drawn over everything.
                if (z > 0f) enemies[i].transform.SetSiblingIndex(2); else enemies[i].transform.SetAsLastSibling();
            }
            float bob = Mathf.Sin(T * 3f) * 0.04f;
            Place(hero, 0, -0.15f + bob, 0.48f, 0.48f, 0);
            Move(crown, 0, 0.18f + bob);
            // Three shards sit 0.1 apart. The middle one is raised by 0.03 and is taller, which
            // gives the crown its peak.
            for (int i = 0; i < 3; i++) Place((RectTransform)crown.GetChild(i), (i - 1) * 0.1f, i == 1 ? 0.03f : 0, 0.08f, i == 1 ? 0.2f : 0.15f, 0);
            for (int i = 0; i < sparkles.Count; i++)
            {
                float life = Mathf.Sin(T * 2.5f + i * 1.7f);
                // A sparkle only moves while its sine is near the trough, when its size and alpha
                // are 0. The jump can't be seen, though it may re-roll on several frames in a row.
                if (life < -0.98f) sparklePos[i] = new Vector2(UnityEngine.Random.Range(-0.9f, 0.9f), UnityEngine.Random.Range(-0.6f, 0.9f));
                float f = 0.1f * Mathf.Max(0f, life);
                // Odd-numbered sparkles are turned 45 degrees so neighbours don't look the same.
                Place(sparkles[i], sparklePos[i].x, sparklePos[i].y, f, f * 1.8f, 45f * (i % 2));
                Tint(sparkles[i], Color.white, Mathf.Max(0f, life));
            }
        }
    }

    // LOW DIFF LOBBY
    internal class LowDiffArt : CardArtAnimator
    {
        private readonly List<Image> motes = new List<Image>();
        private readonly Vector3[] moteState = new Vector3[10]; // x, y, speed (y wraps, x re-rolled)
        private Image glow, halo, gem, gemFacet;
        private static readonly Color Purple = new Color(0.75f, 0.45f, 1f);
        private static readonly Color Light = new Color(0.92f, 0.85f, 1f);

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, Purple);
            halo = Img(ArtSprites.Ring, Purple);
            halo.type = Image.Type.Filled;
            halo.fillMethod = Image.FillMethod.Radial360;
            halo.fillAmount = 0.8f;
            gem = Img(ArtSprites.Shard, Purple);
            gemFacet = Img(ArtSprites.Shard, Light);
            for (int i = 0; i < 10; i++)
            {
                motes.Add(Img(ArtSprites.SoftCircle, Light));
                moteState[i] = new Vector3(UnityEngine.Random.Range(-0.9f, 0.9f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(0.15f, 0.35f));
            }
        }

        protected override void Animate(float dt)
        {
            Place(glow, 0, 0, 1.7f, 1.7f, 0);
            Tint(glow, Purple, 0.3f + 0.08f * Mathf.Sin(T * 1.5f));

            Place(halo, 0, 0, 1.45f, 1.45f, -T * 25f);
            Tint(halo, Purple, 0.6f);

            // gem slowly flips: the facet shines brightest as it faces front
            float turn = Mathf.Cos(T * 1.6f);
            // The width follows |cos|, so the gem looks as if it turns on a vertical axis. The
            // 0.08 floor keeps it at least 0.048 wide when it is edge-on.
            float width = 0.6f * Mathf.Max(0.08f, Mathf.Abs(turn));
            float bob = Mathf.Sin(T * 2f) * 0.04f;
            Place(gem, 0, bob, width, 0.95f, 0);
            // The facet drifts to the side the gem is turning toward. It brightens from 0.35 to
            // 0.7 as the gem faces front.
            Place(gemFacet, turn * width * 0.18f, bob, width * 0.45f, 0.8f, 0);
            Tint(gemFacet, Light, 0.35f + 0.35f * Mathf.Abs(turn));

            for (int i = 0; i < motes.Count; i++)
            {
                Vector3 s = moteState[i];
                s.y += s.z * dt;
                // A mote that rises past 1.05 restarts at the bottom edge with a new x and speed.
                // Its rise rate is 0.15–0.35 units per second.
                if (s.y > 1.05f) s = new Vector3(UnityEngine.Random.Range(-0.9f, 0.9f), -1.05f, UnityEngine.Random.Range(0.15f, 0.35f));
                moteState[i] = s;
                Place(motes[i], s.x + Mathf.Sin(T + i) * 0.04f, s.y, 0.09f, 0.09f, 0);
                // The alpha follows a sine over the full rise: 0 at both edges and 0.8 at the
                // middle. Wrapping from top to bottom can't be seen.
                Tint(motes[i], Light, Mathf.Sin(Span(s.y, -1.05f, 1.05f) * Mathf.PI) * 0.8f);
            }
        }
    }
}
