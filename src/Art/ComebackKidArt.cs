/*
 * Loops a 3.2-long cycle. Three shrinking bars grow from left to right, then a rocket column
 * shoots up on the right with an arrowhead and a glow riding its top, and everything fades
 * together near the end. Build creates the images once. Animate recomputes every position, size
 * and alpha from the cycle phase t.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    // A rocket rising while the bars build up behind it.
    internal class ComebackKidArt : CardArtAnimator
    {
        /// <summary>
        /// This is the shared floor line. Bars and rocket are centred at Base plus half their
        /// height, so their bottom edges stay on it while they grow.
        /// </summary>
        private const float Base = -0.75f;
        private static readonly Color Ice = new Color(0.35f, 0.75f, 1f);
        private static readonly Color Dim = new Color(0.3f, 0.4f, 0.6f);
        private readonly List<Image> bars = new List<Image>();
        private readonly float[] heights = new float[] { 0.9f, 0.6f, 0.3f };

        private Image ground;
        private Image rocket;
        private Image rocketGlow;
        private Image arrow;

        protected override void Build()
        {
            rocketGlow = Img(ArtSprites.SoftCircle, Ice);
            for (int i = 0; i < 3; i++)
            {
                bars.Add(Img(null, Dim));
            }
            rocket = Img(null, Ice);
            arrow = Img(ArtSprites.Shard, Ice);
            ground = Img(null, new Color(0.6f, 0.75f, 0.9f, 0.7f));
        }

        protected override void Animate(float dt)
        {
            float t = Cycle(3.2f, 0f);
            Place(ground, 0f, Base, 1.7f, 0.03f);

            for (int i = 0; i < bars.Count; i++)
            {
                // The bar windows are 0–0.1, 0.12–0.22 and 0.24–0.34. The bar x positions come out
                // as -0.65, -0.27 and 0.11, which leaves room for the rocket at 0.49.
                float p = Span(t, 0.12f * i, 0.12f * i + 0.1f);
                float h = heights[i] * p;
                // Max keeps the rect height above zero while p is still 0.
                Place(bars[i], -0.65f + i * 0.38f, Base + h / 2f, 0.26f, Mathf.Max(0.001f, h));
                Tint(bars[i], Dim, p * (t > 0.9f ? 1f - Span(t, 0.9f, 1f) : 1f));
            }

            // the rocket shoots up
            float rise = Span(t, 0.5f, 0.66f);
            // This is a quadratic ease-out: a rise of 0.5 becomes 0.75, which gives a rocket
            // height of 1.1625.
            rise = 1f - (1f - rise) * (1f - rise);
            float height = 1.55f * rise;
            float fade = t > 0.9f ? 1f - Span(t, 0.9f, 1f) : 1f;
            Place(rocket, 0.49f, Base + height / 2f, 0.28f, Mathf.Max(0.001f, height));
            // The rocket stays invisible until t reaches 0.5, then fades out with the bars after
            // 0.9.
            Tint(rocket, Ice, (t >= 0.5f ? 1f : 0f) * fade);

            Place(arrow, 0.49f, Base + height + 0.12f, 0.42f, 0.34f);
            Tint(arrow, Ice, (t >= 0.5f ? 1f : 0f) * fade);

            // The glow sits at 70% of the rocket's height and stretches taller as the rocket
            // climbs.
            Place(rocketGlow, 0.49f, Base + height * 0.7f, 0.9f, 0.6f + height);
            Tint(rocketGlow, Ice, rise * 0.45f * fade * (0.8f + 0.2f * Mathf.Sin(T * 12f)));
        }
    }
}
