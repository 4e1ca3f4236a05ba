/*
 * Draws a vortex with shrinking rings at the top and magenta streaks falling beneath it. An orb
 * runs a 1.6-long cycle in which it drops, squashes on the floor, flashes, lights cracks and
 * flings four rocks. Streak columns and phases are randomised once in Build and kept in the
 * parallel arrays streakX and streakOffset. Animate recomputes every element on each call from
 * cycle phases, and the orb's timing splits at t = 0.3 between the fall and the impact.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    // Purple streaks rain down from a vortex while an orb drops and
    // SLAMS into the ground, throwing rocks outward.
    internal class GravityWellArt : CardArtAnimator
    {
        private static readonly Color Magenta = new Color(0.9f, 0.35f, 1f);
        private static readonly Color Violet = new Color(0.5f, 0.2f, 0.9f);

        /// <summary>
        /// The orb's bottom, the impact centre, the streaks' end point and the crack heights all
        /// key off this line.
        /// </summary>
        private const float Floor = -0.62f;

        private readonly List<Image> vortexRings = new List<Image>();
        private Image vortexGlow;
        private Image vortexCore;
        private Image beam;

        private readonly List<Image> streaks = new List<Image>();
        private readonly float[] streakX = new float[9];
        private readonly float[] streakOffset = new float[9];

        private Image ground;
        private Image impact;
        private Image blob;
        private readonly List<Image> cracks = new List<Image>();
        private readonly List<Image> rocks = new List<Image>();

        protected override void Build()
        {
            beam = Img(ArtSprites.SoftCircle, Violet);
            vortexGlow = Img(ArtSprites.SoftCircle, Magenta);
            for (int i = 0; i < 3; i++)
            {
                vortexRings.Add(Img(ArtSprites.Ring, Magenta));
            }
            vortexCore = Img(ArtSprites.SolidCircle, new Color(0.08f, 0.02f, 0.14f));

            for (int i = 0; i < streakX.Length; i++)
            {
                streaks.Add(Img(null, Magenta));
                // Nine columns sit 0.1875 apart from -0.75 to 0.75. Each is nudged by up to ±0.05
                // so the rain is not a rigid grid.
                streakX[i] = Mathf.Lerp(-0.75f, 0.75f, i / (streakX.Length - 1f)) + Random.Range(-0.05f, 0.05f);
                // A random phase per streak keeps them from falling in step.
                streakOffset[i] = Random.value;
            }

            ground = Img(null, new Color(0.25f, 0.12f, 0.35f));
            for (int i = 0; i < 4; i++)
            {
                cracks.Add(Img(null, Magenta));
            }
            for (int i = 0; i < 4; i++)
            {
                rocks.Add(Img(ArtSprites.Shard, Violet));
            }
            impact = Img(ArtSprites.SoftCircle, Color.white);
            blob = Img(ArtSprites.SolidCircle, new Color(1f, 0.7f, 0.2f));
        }

        protected override void Animate(float dt)
        {
            Place(beam, 0f, 0.1f, 1.2f, 2f);
            Tint(beam, Violet, 0.3f);
            Place(vortexGlow, 0f, 0.72f, 1.6f, 0.7f);
            Tint(vortexGlow, Magenta, 0.55f);

            for (int i = 0; i < vortexRings.Count; i++)
            {
                // Phase offsets of 0, 1/3 and 2/3 keep one ring mid-shrink at all times. The
                // sin(p·π) alpha is zero at both ends of each shrink, so the jump from 0.3 back to
                // 1.5 is not seen.
                float p = Cycle(1.2f, i / 3f);
                float size = Mathf.Lerp(1.5f, 0.3f, p);
                Place(vortexRings[i], 0f, 0.72f, size, size * 0.32f);
                Tint(vortexRings[i], Magenta, Mathf.Sin(p * Mathf.PI) * 0.8f);
            }
            Place(vortexCore, 0f, 0.72f, 0.42f, 0.16f);

            for (int i = 0; i < streaks.Count; i++)
            {
                float p = Cycle(0.55f, streakOffset[i]);
                float top = Mathf.Lerp(0.6f, Floor, p);
                // The rect is 0.3 tall and centred 0.15 above top, so the streak's lower end is at
                // top, travelling from 0.6 down to Floor.
                Place(streaks[i], streakX[i], top + 0.15f, 0.03f, 0.3f);
                Tint(streaks[i], Magenta, Mathf.Sin(p * Mathf.PI) * 0.7f);
            }

            Place(ground, 0f, -0.77f, 2.2f, 0.3f);

            // the orb SLAMS down into the floor
            float t = Cycle(1.6f, 0f);
            float drop = Span(t, 0f, 0.3f);       // dropping
            float impactPhase = Span(t, 0.3f, 1f); // hit + settle
            const float D = 0.34f;

            float width = D, height = D;
            float centerY;
            if (t < 0.3f)
            {
                // Squaring drop makes the fall accelerate from 0.2 to -0.45, where the orb's
                // bottom meets Floor. By the end of the fall the orb has stretched to 0.42 tall
                // and 0.30 wide.
                centerY = Mathf.Lerp(0.2f, Floor + D / 2f, drop * drop);
                height = D + 0.08f * drop;
                width = D - 0.04f * drop;
            }
            else
            {
                // squash on impact, easing back as it settles
                float squash = Mathf.Exp(-impactPhase * 6f);
                // squash is 1 at impact and about 0.0025 at the end of the cycle. The orb
                // therefore goes from 0.59 by 0.14 to roughly 0.39 by 0.28, and centreY keeps its
                // bottom on Floor.
                width = D + 0.2f * squash + 0.05f;
                height = D - 0.14f * squash - 0.06f;
                centerY = Floor + height / 2f;
            }
            Place(blob, 0f, centerY, width, height);

            // burstFade is 0 during the fall, 1 at impact and 0 again by t = 0.6. As it fades, the
            // flash widens from 0.6 by 0.3 to 1.4 by 0.5.
            float burstFade = t >= 0.3f ? 1f - Span(t, 0.3f, 0.6f) : 0f;
            Place(impact, 0f, Floor, 0.6f + (1f - burstFade) * 0.8f, 0.3f + (1f - burstFade) * 0.2f);
            Tint(impact, Color.white, burstFade * 0.8f);

            for (int i = 0; i < cracks.Count; i++)
            {
                float side = i < 2 ? -1f : 1f;
                // Indices 0–1 go left and 2–3 go right, and the odd ones are steeper (40°) and
                // longer (0.5). For i = 1, x = -(0.18 + 0.25·cos 40°) ≈ -0.37. Cosine ignores the
                // sign of the angle, so dir alone picks the side.
                float angle = side * (15f + (i % 2) * 25f);
                float length = 0.35f + (i % 2) * 0.15f;
                float dir = i < 2 ? -1f : 1f;
                Place(cracks[i], dir * (0.18f + (length / 2f) * Mathf.Cos(angle * Mathf.Deg2Rad)), Floor - 0.06f - (i % 2) * 0.05f,
                    length, 0.03f, angle);
                // Cracks idle at 0.25 alpha, flare to 1 on impact and are back at 0.25 when
                // impactPhase reaches 1. This means the wrap into the next fall has no jump.
                Tint(cracks[i], Magenta, t >= 0.3f ? Mathf.Lerp(1f, 0.25f, impactPhase) : 0.25f);
            }
            for (int i = 0; i < rocks.Count; i++)
            {
                float dir = i % 2 == 0 ? -1f : 1f;
                float dist = Span(t, 0.3f, 0.75f);
                // Even rocks fly left and odd ones right, each a little farther and higher than
                // the last. They follow a sin(dist·π) arc and spin one full turn on the way.
                float x = dir * (0.25f + dist * (0.4f + 0.15f * i));
                float y = -0.57f + Mathf.Sin(dist * Mathf.PI) * (0.25f + 0.08f * i);
                Place(rocks[i], x, y, 0.07f, 0.1f, dist * 360f * dir);
                // A rock is shown only while it is in flight, from t = 0.3 up to 0.75.
                Tint(rocks[i], Violet, t >= 0.3f && t < 0.75f ? 1f : 0f);
            }
        }
    }
}
