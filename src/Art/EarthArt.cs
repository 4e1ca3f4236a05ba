/*
 * Three animated earth card illustrations, each a CardArtAnimator subclass that creates its UI
 * Image parts once in Build and re-poses and re-tints them every frame in Animate. Each Animate
 * derives a 0..1 phase from Cycle with its own period and lets thresholds on that phase decide
 * which parts are visible and where, so one loop repeats indefinitely. Parts are created as
 * siblings under the animator, and in Unity UI later siblings draw on top, so the creation order
 * in Build is the layering. BedrockArt also drives a glow from raw T, which is not tied to its
 * loop period.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    /// <summary>Shared earthy swatches for the earth-element cards.</summary>
    internal static class EarthPal
    {
        public static readonly Color Rock = new Color(0.45f, 0.33f, 0.23f);
        public static readonly Color RockLight = new Color(0.68f, 0.52f, 0.35f);
        public static readonly Color Dust = new Color(0.80f, 0.68f, 0.50f);
        public static readonly Color Glow = new Color(1f, 0.78f, 0.40f);
    }

    /// <summary>
    /// TECTONIC GRIP: a cursor grabs a rock and flings it away, while a faint ghost
    /// marks the spot where the rock used to be.
    /// </summary>
    internal class TectonicGripArt : CardArtAnimator
    {
        private Image glow, block, blockTop, ghost, cursor, cursorRing;
        private readonly List<Image> dust = new List<Image>();

        /// <summary>
        /// Creation order sets layering: glow and ghost sit behind the rock, dust covers the rock,
        /// and the cursor parts are drawn last so they stay on top.
        /// </summary>
        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, EarthPal.Glow);
            ghost = Img(null, EarthPal.Rock);
            block = Img(null, EarthPal.Rock);
            blockTop = Img(null, EarthPal.RockLight);
            for (int i = 0; i < 6; i++) dust.Add(Img(ArtSprites.SoftCircle, EarthPal.Dust));
            cursorRing = Img(ArtSprites.Ring, Color.white);
            cursor = Img(ArtSprites.Shard, Color.white);
        }

        protected override void Animate(float dt)
        {
            // Timeline of the 2.6 s loop: cursor approaches 0–0.20, grip and shake 0.20–0.30,
            // flight 0.30–0.75, release at 0.80.
            float phase = Cycle(2.6f);
            var source = new Vector2(-0.45f, -0.40f);  // where the rock starts (card-relative)
            var landing = new Vector2(0.40f, 0.35f);   // where it is flung to
            // SmoothStep eases the flight in and out over phase 0.30–0.75, so the rock waits at
            // the source until 0.30 and rests at the landing after 0.75.
            float t = Mathf.SmoothStep(0f, 1f, Span(phase, 0.30f, 0.75f));
            // The sine adds an arc on top of the straight path: at t = 0.5 the rock is 0.2 above
            // the midpoint (-0.025, -0.025), and it is back on the line at both ends.
            Vector2 at = Vector2.Lerp(source, landing, t) + Vector2.up * Mathf.Sin(t * Mathf.PI) * 0.2f;
            // held spans phase 0.20–0.80 and gates the brighter aura, the warmer rock colour and
            // the cursor following the rock.
            bool held = phase >= 0.20f && phase < 0.80f;

            // aura brightens while the grip is on
            Place(glow, at.x, at.y, 1.2f, 0.9f);
            Tint(glow, EarthPal.Glow, held ? 0.45f : 0.12f);

            // the ghost standing in for the lifted rock
            Place(ghost, source.x, source.y, 0.7f, 0.32f);
            // The ghost only shows while the rock is away from the source, from lift-off at 0.30
            // until shortly before the loop restarts.
            Tint(ghost, EarthPal.Rock, (phase > 0.30f && phase < 0.95f) ? 0.2f : 0f);

            // the rock (shaking as it is gripped)
            float shake = held && phase < 0.30f ? Random.Range(-0.015f, 0.015f) : 0f;
            // Shake is nonzero only for phase 0.20–0.30, the grip before lift-off, and is
            // re-rolled each frame for a jitter.
            Place(block, at.x + shake, at.y, 0.7f, 0.32f);
            // The light strip sits 0.13 above the block's centre, so with height 0.06 its top
            // reaches the block's top edge at +0.16.
            Place(blockTop, at.x + shake, at.y + 0.13f, 0.7f, 0.06f);
            // While held the rock is tinted a quarter of the way from Rock to Glow.
            Tint(block, held ? Color.Lerp(EarthPal.Rock, EarthPal.Glow, 0.25f) : EarthPal.Rock, 1f);

            // cursor: enter, grip, fling
            Vector2 cur = phase < 0.20f ? Vector2.Lerp(new Vector2(0.6f, -0.75f), source, Span(phase, 0f, 0.2f))
                : phase < 0.80f ? at
                : at + new Vector2(0.15f, -0.15f) * Span(phase, 0.8f, 1f);
            // The cursor shard is offset and tilted 25 degrees relative to the cursor point, which
            // is what the ring centres on.
            Place(cursor, cur.x + 0.05f, cur.y - 0.08f, 0.1f, 0.2f, 25f);
            float burst = Span(phase, 0.20f, 0.30f);
            Place(cursorRing, cur.x, cur.y, 0.15f + burst * 0.30f, 0.15f + burst * 0.30f);
            // The ring flashes only during the grip moment: it grows from 0.15 to 0.45 across
            // phase 0.20–0.30 while its alpha falls from 1 to 0.
            Tint(cursorRing, Color.white, (phase >= 0.20f && phase < 0.30f) ? 1f - burst : 0f);

            // dust kicked up at the source as the rock lifts off
            for (int i = 0; i < dust.Count; i++)
            {
                // Offsetting each puff by i/6 staggers the six 0.6 s puff lives evenly, so some
                // are always starting while others fade.
                float life = Cycle(0.6f, i / 6f);
                // The (i - 2.5) term spreads puffs from -0.30 to +0.30 around the source; each
                // also drifts 0.2 sideways over its life.
                float sway = source.x + (i - 2.5f) * 0.12f + (life - 0.5f) * 0.2f;
                Place(dust[i], sway, source.y - 0.12f + life * 0.15f, 0.10f + life * 0.15f, 0.08f + life * 0.10f);
                // Puffs are visible only from 0.28 to 0.50, around lift-off, and fade as their
                // life advances.
                Tint(dust[i], EarthPal.Dust, (phase > 0.28f && phase < 0.50f) ? (1f - life) * 0.7f : 0f);
            }
        }
    }

    /// <summary>RAISE EARTH: a slab erupts from the ground, then shatters.</summary>
    internal class RaiseEarthArt : CardArtAnimator
    {
        private Image ground, slab, slabTop, burst;
        private readonly List<Image> chunks = new List<Image>();
        private readonly List<Image> pebbles = new List<Image>(); // travel with the burst, no gravity

        /// <summary>
        /// The ground is created last so it draws over the slab's lower part while the slab starts
        /// buried at the ground's height.
        /// </summary>
        protected override void Build()
        {
            burst = Img(ArtSprites.SoftCircle, EarthPal.Dust);
            slab = Img(null, EarthPal.Rock);
            slabTop = Img(null, EarthPal.RockLight);
            for (int i = 0; i < 6; i++) chunks.Add(Img(null, EarthPal.Rock));
            for (int i = 0; i < 6; i++) pebbles.Add(Img(null, EarthPal.RockLight));
            ground = Img(null, new Color(0.30f, 0.22f, 0.15f));
        }

        protected override void Animate(float dt)
        {
            float phase = Cycle(3.0f);
            Place(ground, 0f, -0.70f, 2f, 0.20f);

            // The slab stands for the first 72% of the loop; its chunks take over after that.
            bool alive = phase < 0.72f;

            // eruption: rush up, settle, then shake before crumbling
            float rise = Mathf.Clamp01(phase / 0.08f);
            // Quadratic ease-out of the 0.08-phase rise: rise 0.5 already gives 0.75, so the slab
            // bursts up fast and slows at the top.
            float eased = 1f - (1f - rise) * (1f - rise);
            float shake = (phase > 0.55f && phase < 0.72f) ? Random.Range(-0.02f, 0.02f) : 0f;
            // The slab climbs from ground level -0.70 to rest at 0.05, the height the chunks later
            // start from.
            float y = Mathf.Lerp(-0.70f, 0.05f, eased);
            Place(slab, shake, y, 1.1f, 0.28f);
            Tint(slab, EarthPal.Rock, alive ? 1f : 0f);
            // The slab's half-height is 0.14, so placing the 0.06 strip at +0.11 aligns its top
            // with the slab's top edge.
            Place(slabTop, shake, y + 0.14f - 0.03f, 1.1f, 0.06f);
            Tint(slabTop, EarthPal.RockLight, alive ? 1f : 0f);

            // burst ring
            float b = Span(phase, 0f, 0.2f);
            // The dust burst widens from 0.4 to 1.8 and thickens from 0.2 to 0.6 over the first
            // 20% of the loop while fading out.
            Place(burst, 0f, -0.60f, 0.4f + b * 1.4f, 0.2f + b * 0.4f);
            Tint(burst, EarthPal.Dust, phase < 0.2f ? (1f - b) * 0.8f : 0f);
            for (int i = 0; i < pebbles.Count; i++)
            {
                // Even pebbles go left and odd ones right, each reaching further: pebble 5 ends at
                // x = 0.1 + 0.3 + 0.5 = 0.9.
                float dir = (i % 2 == 0 ? -1f : 1f) * (0.1f + b * (0.3f + 0.1f * i));
                // sin(b·π) lifts each pebble to a peak mid-burst and returns it to -0.6 by b = 1;
                // higher indices rise higher.
                float lift = -0.6f + Mathf.Sin(b * Mathf.PI) * (0.3f + 0.05f * i);
                Place(pebbles[i], dir, lift, 0.05f, 0.05f, b * 300f);
                Tint(pebbles[i], EarthPal.RockLight, phase < 0.2f ? 1f : 0f);
            }

            // the slab then crumbles, its chunks arcing up and falling away
            float crumble = Span(phase, 0.72f, 1f);
            for (int i = 0; i < chunks.Count; i++)
            {
                // Six chunks tile the slab's 1.1 width: chunk 0 is centred at -0.458, chunk 5 at
                // +0.458.
                float x = -0.55f + (i + 0.5f) * (1.1f / chunks.Count);
                float drift = (i - 2.5f) * 0.25f;
                // A parabola in crumble: a small upward term whose size depends on i % 3, minus
                // 3.2·crumble², so chunks drop below the card; chunk 0 at crumble 0.5 is at 0.05 +
                // 0.24 - 0.8 = -0.51.
                float cy = 0.05f + 1.2f * crumble * (0.4f + (i % 3) * 0.1f) - 3.2f * crumble * crumble;
                // Widths are 90% of a tile, leaving gaps, and height 0.224 is 80% of the slab's;
                // rotation alternates direction per chunk up to 200 degrees.
                Place(chunks[i], x + drift * crumble, cy, 1.1f / chunks.Count * 0.9f, 0.224f,
                    crumble * 200f * (i % 2 == 0 ? 1 : -1));
                // Chunks are hidden while the slab stands and fade out over the last 10% of the
                // loop.
                Tint(chunks[i], EarthPal.Rock, alive ? 0f : 1f - Span(phase, 0.9f, 1f));
            }
        }
    }

    /// <summary>BEDROCK: a heavy banded wall with cracks of light and a pulse.</summary>
    internal class BedrockArt : CardArtAnimator
    {
        private readonly List<Image> layers = new List<Image>();
        private readonly List<Image> cracks = new List<Image>();
        private Image core, wave;

        protected override void Build()
        {
            // Five bands ordered from lightest to darkest, laid top to bottom so the wall darkens
            // with depth.
            Color[] tones =
            {
                new Color(0.60f, 0.46f, 0.32f), new Color(0.50f, 0.37f, 0.26f),
                new Color(0.40f, 0.29f, 0.20f), new Color(0.30f, 0.21f, 0.15f),
                new Color(0.22f, 0.15f, 0.11f),
            };
            foreach (var tone in tones) layers.Add(Img(null, tone));
            core = Img(ArtSprites.SoftCircle, EarthPal.Glow);
            for (int i = 0; i < 5; i++) cracks.Add(Img(null, EarthPal.Glow));
            wave = Img(ArtSprites.Ring, EarthPal.Glow);
        }

        protected override void Animate(float dt)
        {
            float phase = Cycle(1.8f);
            // For the first quarter of the 1.8 s loop the wall shudders through three sine cycles
            // whose amplitude falls linearly from 0.03 to 0.
            float shudder = phase < 0.25f ? Mathf.Sin(phase / 0.25f * Mathf.PI * 6f) * (1f - phase / 0.25f) * 0.03f : 0f;

            for (int i = 0; i < layers.Count; i++)
            {
                // Bands are 0.32 apart, from y 0.6 down to -0.68, each 0.3 tall, so a thin gap
                // separates them.
                float y = 0.6f - i * 0.32f;
                // Neighbouring bands shudder in opposite directions, and each keeps a fixed tilt
                // of sin(i·1.3)·2 degrees.
                Place(layers[i], shudder * (i % 2 == 0 ? 1f : -1f), y, 2.1f, 0.3f,
                    Mathf.Sin(i * 1.3f) * 2f);
            }

            // Pulse runs on T at 2.5 rad/s, a period of about 2.5 s, so it drifts against the 1.8
            // s loop instead of repeating with it.
            float pulse = 0.5f + 0.5f * Mathf.Sin(T * 2.5f);
            Place(core, 0f, -0.50f, 1.2f, 0.6f);
            Tint(core, EarthPal.Glow, 0.3f + 0.3f * pulse);

            for (int i = 0; i < cracks.Count; i++)
            {
                float x = -0.60f + i * 0.30f;
                float rot = (i % 2 == 0 ? 20f : -15f);
                Place(cracks[i], x + shudder, -0.20f + (i % 2) * 0.25f, 0.025f, 0.28f, rot);
                // Crack alpha ranges 0.4–1 and the pulse contributes fully only during the
                // shudder; otherwise it is scaled by 0.6.
                Tint(cracks[i], EarthPal.Glow, 0.4f + 0.6f * pulse * (phase < 0.25f ? 1f : 0.6f));
            }

            // expanding shockwave ring
            float w = Span(phase, 0f, 0.5f);
            // The shockwave expands over the first half of the loop and is hidden for the second
            // half.
            Place(wave, 0f, -0.50f, 0.3f + w * 2f, 0.15f + w * 0.6f);
            Tint(wave, EarthPal.Glow, phase < 0.5f ? (1f - w) * 0.8f : 0f);
        }
    }
}
