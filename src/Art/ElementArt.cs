/*
 * Fire card illustrations built on CardArtAnimator, plus a Pal palette and a Flame helper reused
 * by all three. Each Flame owns two shard Images and is fully re-posed and re-coloured each time
 * Set is called, using Perlin noise keyed by its own seed and a time value. ElementArtBase adapts
 * Img and Place into the delegate shapes Flame takes, so flame parts become children of the
 * animator. The illustrations differ in how they feed each flame its position, size and alpha: a
 * timed landing patch, per-flame ignition timestamps, or a constant bonfire with simulated embers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    internal static class Pal
    {
        public static readonly Color Fire = new Color(1f, 0.45f, 0.12f);
        public static readonly Color FireHot = new Color(1f, 0.85f, 0.30f);
        public static readonly Color Bolt = new Color(0.6f, 0.9f, 1f);
        public static readonly Color BoltHot = Color.white;
        public static readonly Color Ice = new Color(0.65f, 0.92f, 1f);
        public static readonly Color IceDeep = new Color(0.3f, 0.6f, 1f);
        public static readonly Color Toxic = new Color(0.45f, 1f, 0.3f);
        public static readonly Color ToxicDeep = new Color(0.2f, 0.6f, 0.15f);
        public static readonly Color Grav = new Color(0.7f, 0.3f, 1f);
    }

    /// <summary>
    /// A tapered tongue that flickers from its own seed via Mathf.PerlinNoise.
    /// </summary>
    internal class Flame
    {
        private readonly Image outer;
        private readonly Image inner;
        /// <summary>
        /// A random per-instance seed keeps flames created together from flickering in step.
        /// </summary>
        private readonly float seed = UnityEngine.Random.value * 10f;

        /// <summary>
        /// The outer shard is created first, so the hot inner shard draws over it.
        /// </summary>
        public Flame(CardArtAnimator owner, System.Func<Sprite, Color, Image> img)
        {
            outer = img(ArtSprites.Shard, Pal.Fire);
            inner = img(ArtSprites.Shard, Pal.FireHot);
        }

        public void Set(System.Action<Graphic, float, float, float, float, float> place,
                        float x, float y, float size, float t, float alpha)
        {
            // Flicker scales the tongue's height by roughly 0.75–1.1.
            float flicker = 0.75f + 0.35f * Mathf.PerlinNoise(seed, t * 5f);
            // Lean is a tilt of about ±7 degrees, sampled from a separate noise row (seed + 3) at
            // a slower rate so it does not mirror the flicker.
            float lean = (Mathf.PerlinNoise(seed + 3f, t * 3f) - 0.5f) * 14f;
            // The outer tongue's base sits a little below y, while the inner, 0.35 up and 0.7
            // tall, rests exactly on y; both grow upward with flicker.
            place(outer, x, y + size * flicker * 0.5f, size * 0.55f, size * flicker * 1.2f, lean);
            place(inner, x, y + size * flicker * 0.35f, size * 0.3f, size * flicker * 0.7f, lean * 0.6f);
            // Alpha is applied to the base colours on every call, so an alpha of 0 hides the whole
            // flame.
            Color c = Pal.Fire; c.a = alpha; outer.color = c;
            Color h = Pal.FireHot; h.a = alpha; inner.color = h;
        }
    }

    internal abstract class ElementArtBase : CardArtAnimator
    {
        protected Image I(Sprite s, Color c) { return Img(s, c); }
        protected Image I() { return I(null, Color.white); }
        protected void P(Graphic g, float x, float y, float w, float h, float r) { Place(g, x, y, w, h, r); }
        protected Flame NewFlame() { return new Flame(this, I); }
    }

    /// <summary>FIRE ROUNDS: a round streaks in and leaves a patch of fire where it lands.</summary>
    internal class FireRoundsArt : ElementArtBase
    {
        private Image glow, bullet, trail, ground;
        private readonly List<Flame> patch = new List<Flame>();

        protected override void Build()
        {
            glow = I(ArtSprites.SoftCircle, Pal.Fire);
            ground = I(null, new Color(0.25f, 0.12f, 0.08f));
            for (int i = 0; i < 5; i++) patch.Add(NewFlame());
            trail = I(null, Pal.Fire);
            bullet = I(ArtSprites.SolidCircle, Pal.FireHot);
        }

        protected override void Animate(float dt)
        {
            float phase = Cycle(2.2f);

            // background glow and ground
            Place(glow, 0f, 0f, 1.8f, 1.8f);
            Tint(glow, Pal.Fire, 0.25f);
            Place(ground, 0f, -0.62f, 2f, 0.06f);

            // the round travels in, then ignites the patch at its landing
            float fly = Span(phase, 0f, 0.35f);
            // The round travels from the upper left to the landing point (0.2, -0.58) during the
            // first 35% of the 2.2 s loop.
            Vector2 p = Vector2.Lerp(new Vector2(-1.1f, 0.7f), new Vector2(0.2f, -0.58f), fly);
            bool airborne = phase < 0.35f;
            Place(bullet, p.x, p.y, 0.13f, 0.13f);
            Tint(bullet, Pal.FireHot, airborne ? 1f : 0f);
            float streak = 0.6f;
            // The trail is held behind the round at a fixed -42 degrees, close to the slope of the
            // flight path.
            Place(trail, p.x - 0.25f, p.y + 0.2f, streak, 0.06f, -42f);
            Tint(trail, Pal.Fire, airborne ? 0.7f : 0f);

            // Patch alpha is 0 in flight, ramps to 1 over phase 0.35–0.45, and fades back to 0
            // over the final 15%.
            float age = phase >= 0.35f ? Mathf.Min(1f, Span(phase, 0.35f, 0.45f)) * (1f - Span(phase, 0.85f, 1f)) : 0f;
            // Five flames centred on the landing x, 0.16 apart (x -0.12 to 0.52); the middle one
            // is size 0.32 and the outer ones 0.2048. T + i offsets each flame's noise time.
            for (int i = 0; i < patch.Count; i++)
                patch[i].Set(P, 0.2f + (i - 2) * 0.16f, -0.6f, 0.32f * (1f - Mathf.Abs(i - 2) * 0.18f), T + i, age);
        }
    }

    /// <summary>FIRE TRAIL: flames spring up on the ground the runner has just passed.</summary>
    internal class FireTrailArt : ElementArtBase
    {
        private Image runner, runnerGlow, ground;
        private readonly List<Flame> trail = new List<Flame>();
        private readonly float[] born = new float[8];

        protected override void Build()
        {
            ground = I(null, new Color(0.25f, 0.12f, 0.08f));
            // born starts at -10 so the first pass already satisfies the 2.4 s gap and lights
            // every flame it crosses.
            for (int i = 0; i < born.Length; i++) { trail.Add(NewFlame()); born[i] = -10f; }
            runnerGlow = I(ArtSprites.SoftCircle, Pal.Fire);
            runner = I(ArtSprites.SolidCircle, new Color(0.95f, 0.55f, 0.35f));
        }

        protected override void Animate(float dt)
        {
            float phase = Cycle(2.4f);
            // The runner crosses from x -1 to 1 once per 2.4 s loop, then jumps back.
            float rx = Mathf.Lerp(-1f, 1f, phase);
            Place(ground, 0f, -0.62f, 2f, 0.06f);

            // the runner at the front of the line
            float run = Mathf.Abs(Mathf.Sin(T * 10f)) * 0.06f;
            Place(runner, rx, -0.42f + run, 0.3f, 0.3f);
            Place(runnerGlow, rx, -0.35f, 0.7f, 0.8f);
            Tint(runnerGlow, Pal.Fire, 0.6f);

            // flames appear where the runner has been, burn, then go out
            for (int i = 0; i < born.Length; i++)
            {
                float x = -0.9f + i * 0.25f;
                // A flame is lit once the runner is 0.05 past it, and re-lit only after a full
                // loop has elapsed, so it does not restart every frame the runner stays beyond it.
                if (rx > x + 0.05f && T - born[i] > 2.4f) born[i] = T;
                float age = T - born[i];
                // Each flame fades in over 0.1 s, burns, fades out between 1.1 and 1.6 s of age,
                // then stays dark until re-lit.
                float a = age < 1.6f ? Mathf.Clamp01(age / 0.1f) * (1f - Span(age, 1.1f, 1.6f)) : 0f;
                trail[i].Set(P, x, -0.6f, 0.26f, T + i, a);
            }
        }
    }

    /// <summary>INFERNO: a tall flame, pulsing glow and embers drifting up.</summary>
    internal class InfernoArt : ElementArtBase
    {
        private Image glow;
        private readonly List<Flame> flames = new List<Flame>();
        private readonly List<Image> embers = new List<Image>();
        /// <summary>
        /// Per ember: x, height, rise speed per second; state persists across frames and is
        /// advanced with the capped dt.
        /// </summary>
        private readonly Vector3[] ember = new Vector3[12];

        protected override void Build()
        {
            glow = I(ArtSprites.SoftCircle, Pal.Fire);
            for (int i = 0; i < 7; i++) flames.Add(NewFlame());
            for (int i = 0; i < ember.Length; i++)
            {
                embers.Add(I(ArtSprites.SolidCircle, Pal.FireHot));
                // x, height, rise speed
                ember[i] = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.6f, 1f), Random.Range(0.4f, 0.9f));
            }
        }

        protected override void Animate(float dt)
        {
            // The pulse scales glow and flame size by 0.92–1.08.
            float pulse = 1f + 0.08f * Mathf.Sin(T * 5f);
            Place(glow, 0f, -0.1f, 1.7f * pulse, 2f * pulse);
            Tint(glow, Pal.Fire, 0.45f);
            for (int i = 0; i < flames.Count; i++)
            {
                float x = (i - 3) / 3f;
                // x spans -1..1 over the seven flames; size falls from 0.95 in the middle to 0.5
                // at the ends, and positions are halved to -0.5..0.5.
                float size = (0.95f - Mathf.Abs(x) * 0.45f) * pulse;
                flames[i].Set(P, x * 0.5f, -0.75f, size, T * 1.3f + i, 0.95f);
            }
            for (int i = 0; i < ember.Length; i++)
            {
                Vector3 e = ember[i];
                // Embers rise at their own speed and sway sideways with a sine offset per index.
                e.y += e.z * dt; e.x += Mathf.Sin(T * 3f + i) * 0.1f * dt;
                // Above the top an ember respawns at -0.5 with a fresh x and speed; initial
                // heights reach down to -0.6 so the first wave is staggered.
                if (e.y > 1f) e = new Vector3(Random.Range(-0.5f, 0.5f), -0.5f, Random.Range(0.4f, 0.9f));
                ember[i] = e;
                Place(embers[i], e.x, e.y, 0.05f, 0.05f);
                // Alpha falls linearly from 1 at y -0.5 to 0 at y 1, so embers fade out just as
                // they respawn.
                Tint(embers[i], Pal.FireHot, Mathf.Clamp01(1f - (e.y + 0.5f) / 1.5f));
            }
        }
    }
}
