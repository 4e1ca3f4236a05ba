/*
 * Builds looping card art from Image sprites. Each animator creates its images once in Build or
 * BuildMotif, then every frame in Animate or AnimateMotif recomputes each image's position, size,
 * rotation and tint from the elapsed time T and from phase values given by Cycle and Span. No
 * per-frame state is kept between calls. The four scenes show a hero rising on jets and then
 * gliding down, a crate swung on a tether and thrown, wind bands streaming past spinning rings,
 * and a crate lobbed along a dotted arc onto a target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace TordeMex.Art
{
    /// <summary>
    /// Shared palette for the animators below; Wind is the tint for clouds, jets, wings, streaks,
    /// bands and dots alike.
    /// </summary>
    internal static class AirPal
    {
        public static readonly Color Sky = new Color(0.55f, 0.80f, 1.00f);
        public static readonly Color Wind = new Color(0.90f, 0.97f, 1.00f);
        public static readonly Color Hero = new Color(1.00f, 0.80f, 0.40f);
    }

    /// <summary>
    /// On each 3.6 cycle, while the phase is below 0.45 the hero rises on jets with its wings
    /// hidden and the charge bar draining; for the rest of the cycle it glides down and to the
    /// right with its wings spread.
    /// </summary>
    internal class SkywardArt : CardArtAnimator
    {
        private Image sky;
        private readonly List<Image> clouds = new List<Image>();
        private readonly List<Image> jets = new List<Image>();
        private Image hero, wingL, wingR, barBack, bar;

        protected override void Build()
        {
            sky = Img(ArtSprites.SoftCircle, AirPal.Sky);
            for (int i = 0; i < 3; i++) clouds.Add(Img(ArtSprites.SolidCircle, AirPal.Wind));
            for (int i = 0; i < 6; i++) jets.Add(Img(ArtSprites.SoftCircle, AirPal.Wind));
            wingL = Img(ArtSprites.Shard, AirPal.Wind);
            wingR = Img(ArtSprites.Shard, AirPal.Wind);
            hero = Img(ArtSprites.SolidCircle, AirPal.Hero);
            // A null sprite gives a plain rectangle, used for the bar's dark track and its fill.
            barBack = Img(null, new Color(0f, 0f, 0f, 0.4f));
            bar = Img(null, AirPal.Wind);
        }

        protected override void Animate(float dt)
        {
            Place(sky, 0f, 0.2f, 2.2f, 2.2f);
            Tint(sky, AirPal.Sky, 0.35f);
            for (int i = 0; i < clouds.Count; i++)
            {
                // Repeat wraps into [0, 2.4), so each cloud scrolls right from -1.2 to 1.2 and
                // then jumps back. The i * 0.7 term staggers the clouds: at T 0, cloud 1 sits at
                // 0.7 - 1.2 = -0.5. The rows are at y 0.6, 0.15 and -0.3.
                float x = Mathf.Repeat(T * 0.15f + i * 0.7f, 2.4f) - 1.2f;
                Place(clouds[i], x, 0.6f - i * 0.45f, 0.5f, 0.18f);
                Tint(clouds[i], AirPal.Wind, 0.35f);
            }

            // The climb is eased by SmoothStep. At phase 0.225 the normalised value is 0.5, which
            // gives y -0.1, halfway from -0.7 to 0.5. The descent uses Span over 0.45 to 1 for a
            // linear fall back to -0.7.
            float ph = Cycle(3.6f);
            bool rising = ph < 0.45f;
            float y = rising ? Mathf.Lerp(-0.7f, 0.5f, Mathf.SmoothStep(0f, 1f, ph / 0.45f))
                             : Mathf.Lerp(0.5f, -0.7f, Span(ph, 0.45f, 1f));
            // heroX stays at -0.2 during the climb and drifts to 0.5 during the descent with a
            // 0.05 sine sway. The wings, jets and bar are all placed relative to heroX.
            float heroX = rising ? -0.2f : Mathf.Lerp(-0.2f, 0.5f, Span(ph, 0.45f, 1f)) + Mathf.Sin(T * 3f) * 0.05f;
            Place(hero, heroX, y, 0.3f, 0.3f);
            // wingA scales both the wing offset and the wing length. At 0.2 the wings sit 0.044
            // from centre and are also fully transparent. At 1.0 they spread 0.22 to either side,
            // and the ±70 degree angles mirror them.
            float wingA = rising ? 0.2f : 1.0f;
            Place(wingL, heroX - 0.22f * wingA, y + 0.02f, 0.10f, 0.35f * wingA, 70f);
            Place(wingR, heroX + 0.22f * wingA, y + 0.02f, 0.10f, 0.35f * wingA, -70f);
            Tint(wingL, AirPal.Wind, rising ? 0f : 0.9f);
            Tint(wingR, AirPal.Wind, rising ? 0f : 0.9f);
            for (int i = 0; i < jets.Count; i++)
            {
                // Each of the six puffs runs its own 0.4 loop, offset by i/6, and even and odd
                // puffs sit left and right of centre. As p goes from 0 to 1 a puff drops 0.5 below
                // the hero, grows, and fades from 0.8 alpha. Puffs show only during the climb.
                float p = Cycle(0.4f, i / 6f);
                Place(jets[i], heroX + (i % 2 == 0 ? -0.06f : 0.06f), y - 0.2f - p * 0.5f, 0.15f + p * 0.15f, 0.2f + p * 0.2f);
                Tint(jets[i], AirPal.Wind, rising ? (1f - p) * 0.8f : 0f);
            }
            // The charge drains from 1 at launch to 0 at the top of the climb, so phase 0.225
            // leaves half, and it stays empty during the descent.
            float charge = rising ? 1f - ph / 0.45f : 0f;
            Place(barBack, heroX, y + 0.3f, 0.4f, 0.05f);
            Tint(barBack, Color.black, 0.4f);
            // The centre shifts by half the width change, so the bar stays anchored at heroX - 0.2,
            // the left end of barBack. Charge 0.5 gives width 0.2 centred at heroX - 0.1.
            Place(bar, heroX - 0.2f + 0.2f * charge, y + 0.3f, 0.4f * charge, 0.04f);
            Tint(bar, AirPal.Wind, 1f);
        }
    }

    /// <summary>
    /// On each 2.6 cycle, phase below 0.55 swings the crate around the fixed hero on a beaded
    /// tether. Phase 0.55 to 0.85 throws it toward the upper right with trailing streaks.
    /// </summary>
    internal class GaleThrowArt : CardArtAnimator
    {
        private readonly List<Image> tether = new List<Image>();
        private readonly List<Image> streaks = new List<Image>();
        private Image hero, crate, crateTop;

        protected override void Build()
        {
            for (int i = 0; i < 6; i++) streaks.Add(Img(null, AirPal.Wind));
            for (int i = 0; i < 6; i++) tether.Add(Img(ArtSprites.SolidCircle, AirPal.Wind));
            hero = Img(ArtSprites.SolidCircle, AirPal.Hero);
            crate = Img(null, new Color(0.6f, 0.45f, 0.3f));
            crateTop = Img(null, new Color(0.78f, 0.62f, 0.42f));
        }

        protected override void Animate(float dt)
        {
            // The local vectors hero and crate shadow the Image fields, so those fields are
            // reached through this.
            Vector2 hero = new Vector2(-0.55f, -0.45f);
            Place(this.hero, hero.x, hero.y, 0.3f, 0.3f);
            float ph = Cycle(2.6f);
            Vector2 crate;
            bool orbiting = ph < 0.55f;
            if (orbiting)
            {
                // a sweeps from 0 to 3π, which is one and a half turns at radius 0.4 around the
                // hero.
                float a = (ph / 0.55f) * Mathf.PI * 3f;
                crate = hero + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 0.4f;
            }
            else
            {
                // The throw runs from 0.4 right of the hero to (1.3, 0.6). A sine hop lifts the
                // crate, peaking 0.15 higher at t 0.5.
                float t = Span(ph, 0.55f, 0.85f);
                crate = Vector2.Lerp(hero + new Vector2(0.4f, 0f), new Vector2(1.3f, 0.6f), t) +
                        Vector2.up * Mathf.Sin(t * Mathf.PI) * 0.15f;
            }
            // Spin jumps from 300 to 700 degrees per time unit on release. crateTop shares the
            // angle, so the lid strip turns with the box.
            float spin = T * (orbiting ? 300f : 700f);
            Place(this.crate, crate.x, crate.y, 0.26f, 0.26f, spin);
            Place(crateTop, crate.x, crate.y, 0.26f, 0.06f, spin);
            for (int i = 0; i < tether.Count; i++)
            {
                // Six beads sit at 1/7 to 6/7 along the hero-to-crate line, so neither end is
                // covered. They show only while the crate is orbiting.
                Vector2 p = Vector2.Lerp(hero, crate, (i + 1) / 7f);
                Place(tether[i], p.x, p.y, 0.04f, 0.04f);
                Tint(tether[i], AirPal.Wind, orbiting ? 0.8f : 0f);
            }
            for (int i = 0; i < streaks.Count; i++)
            {
                float p = Cycle(0.5f, i / 6f);
                // Streaks trail left of the crate, stacked by (i - 2.5) * 0.05, from -0.125 to
                // 0.125. They are visible only inside the 0.55 to 0.85 throw window.
                Place(streaks[i], crate.x - 0.2f - p * 0.5f, crate.y - 0.1f + (i - 2.5f) * 0.05f, 0.25f, 0.02f, 18f);
                Tint(streaks[i], AirPal.Wind, !orbiting && ph < 0.85f ? (1f - p) * 0.8f : 0f);
            }
        }
    }

    /// <summary>
    /// Fifteen thin bands scroll leftward across five lanes, around three partial rings spinning at
    /// different rates.
    /// </summary>
    internal class JetStreamArt : CardArtAnimator
    {
        private readonly List<Image> bands = new List<Image>();
        private readonly float[] bandY = { 0.6f, 0.3f, 0f, -0.3f, -0.6f };
        private readonly List<Image> swirl = new List<Image>();
        private Image glow;

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, AirPal.Sky);
            for (int i = 0; i < 15; i++) bands.Add(Img(null, AirPal.Wind));
            for (int i = 0; i < 3; i++)
            {
                Image s = Img(ArtSprites.Ring, AirPal.Wind);
                // A Radial360 fill at 0.6 draws 60% of each ring, and the gap makes the rotation
                // visible.
                s.type = Image.Type.Filled;
                s.fillMethod = Image.FillMethod.Radial360;
                s.fillAmount = 0.6f;
                swirl.Add(s);
            }
        }

        protected override void Animate(float dt)
        {
            Place(glow, 0f, 0f, 2f, 1.6f);
            Tint(glow, AirPal.Sky, 0.35f);
            for (int i = 0; i < bands.Count; i++)
            {
                // i % 5 puts three bands in each lane. Lane 0 moves at speed 1.2 and lane 4 at
                // 2.6, and i * 0.53 spaces out the bands that share a lane.
                int lane = i % bandY.Length;
                float speed = 1.2f + lane * 0.35f;
                // Repeat over 2.8 makes x run from 1.4 down to -1.4 and then wrap.
                float x = 1.4f - Mathf.Repeat(T * speed + i * 0.53f, 2.8f);
                float wob = Mathf.Sin(x * 3f + T * 2f) * 0.04f;
                Place(bands[i], x, bandY[lane] + wob, 0.5f, 0.025f);
                // Alpha is fixed per band between 0 and 0.8 through sin(i), so band 0 sits at 0.4.
                // This varies brightness without randomness.
                Tint(bands[i], AirPal.Wind, 0.4f + 0.4f * Mathf.Sin(i));
            }
            for (int i = 0; i < swirl.Count; i++)
            {
                // Ring sizes grow 0.4, 0.65, 0.9, while rotation rates fall 200, 150, 100 and
                // alpha falls 0.8, 0.6, 0.4.
                float s = 0.4f + i * 0.25f;
                Place(swirl[i], 0f, 0f, s, s, T * (200f - i * 50f));
                Tint(swirl[i], AirPal.Wind, 0.8f - i * 0.2f);
            }
        }
    }

    /// <summary>
    /// Reward art in which a crate flies along a dotted arc and strikes a target that shakes and
    /// flashes.
    /// </summary>
    internal class SnipeArt : RewardArt
    {
        private readonly List<Image> dots = new List<Image>();
        private Image crate, target, bonk;

        protected override Color Accent => AirPal.Sky;

        protected override void BuildMotif()
        {
            for (int i = 0; i < 14; i++) dots.Add(Img(ArtSprites.SolidCircle, AirPal.Wind));
            target = Img(ArtSprites.SolidCircle, new Color(0.95f, 0.4f, 0.35f));
            bonk = Img(ArtSprites.SoftCircle, Color.white);
            crate = Img(null, new Color(0.6f, 0.45f, 0.3f));
        }

        /// <summary>
        /// Maps k from 0 to 1 onto the flight path: k 0 gives (-0.7, -0.35), k 0.5 gives (-0.04,
        /// 0.375), and k 1 gives (0.62, -0.4). That end point is where the target is placed.
        /// </summary>
        private static Vector2 Arc(float k)
        {
            return new Vector2(Mathf.Lerp(-0.7f, 0.62f, k), -0.35f + Mathf.Sin(k * Mathf.PI) * 0.75f - k * 0.05f);
        }

        protected override void AnimateMotif(float dt)
        {
            float ph = Cycle(2.4f);
            // flight is the progress along the arc between phase 0.05 and 0.6. Dots up to that
            // point are lit at 0.8 alpha, the rest dimmed to 0.2.
            float flight = Span(ph, 0.05f, 0.6f);
            for (int i = 0; i < dots.Count; i++)
            {
                // k = i / 13 spaces the fourteen dots so they cover both ends of the arc.
                float k = i / (float)(dots.Count - 1);
                Vector2 p = Arc(k);
                Place(dots[i], p.x, p.y, 0.03f, 0.03f);
                Tint(dots[i], AirPal.Wind, k <= flight ? 0.8f : 0.2f);
            }
            Vector2 c = Arc(flight);
            Place(crate, c.x, c.y, 0.16f, 0.16f, flight * 720f);
            // The crate hides from phase 0.62, just after the 0.6 hit, so it rests on the target
            // briefly.
            Tint(crate, new Color(0.6f, 0.45f, 0.3f), ph < 0.62f ? 1f : 0f);
            bool hit = ph >= 0.6f;
            // The shake swings up to 15 degrees and decays to zero by phase 0.9. Over 0.6 to 0.85
            // the bonk flash grows from 0.1 to 0.7 and fades out.
            float shake = hit ? Mathf.Sin((ph - 0.6f) * 60f) * 15f * (1f - Span(ph, 0.6f, 0.9f)) : 0f;
            Place(target, 0.62f, -0.4f, 0.14f, 0.14f, shake);
            float b = Span(ph, 0.6f, 0.85f);
            Place(bonk, 0.62f, -0.4f, 0.1f + b * 0.6f, 0.1f + b * 0.6f);
            Tint(bonk, Color.white, hit ? 1f - b : 0f);
        }
    }
}
