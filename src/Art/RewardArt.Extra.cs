/*
 * Seven reward motifs that plug into the RewardArt frame. Each supplies an Accent colour, builds
 * its images in BuildMotif into fields or lists, and repositions and tints every one of them on
 * each AnimateMotif call. Most take a looping phase from Cycle and open timed windows on it with
 * Span. Several multiply sizes or alphas by a fade near the end of the loop so the restart is
 * hidden. The loops in AnimateMotif index the lists by the same counts used to fill them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    // Sharpshooter
    internal class SharpshooterArt : RewardArt
    {
        private readonly List<Image> ticks = new List<Image>();
        private readonly List<Image> holes = new List<Image>();
        private Image ring;
        private Image dot;
        private Image hit;

        protected override Color Accent => new Color(1f, 0.75f, 0.2f);

        protected override void BuildMotif()
        {
            ring = Img(ArtSprites.Ring, Color.white);
            for (int i = 0; i < 4; i++)
            {
                ticks.Add(Img(null, Color.white));
            }
            for (int i = 0; i < 3; i++)
            {
                holes.Add(Img(ArtSprites.SolidCircle, Gold));
            }
            hit = Img(ArtSprites.SoftCircle, Color.white);
            dot = Img(ArtSprites.SolidCircle, new Color(1f, 0.3f, 0.2f));
        }

        protected override void AnimateMotif(float dt)
        {
            // target locks in, then a shot drills it
            float t = Cycle(1.4f, 0f);
            // This is a cubic ease-out over the first 0.4 of the loop. Halfway through that window
            // lock_ is 0.875, which gives a ring size of about 0.84 and 11.25° of spin left.
            float lock_ = 1f - Mathf.Pow(1f - Span(t, 0f, 0.4f), 3f);
            float ringSize = Mathf.Lerp(1.15f, 0.8f, lock_);

            Place(ring, 0f, 0, ringSize, ringSize, (1f - lock_) * 90f);
            Tint(ring, Color.white, 0.9f);

            for (int i = 0; i < 4; i++)
            {
                float ang = i * 90f * Mathf.Deg2Rad;
                float r = ringSize * 0.5f;
                // Ticks sit on the ring's edge at 0°, 90°, 180° and 270°. Even indices lie on the
                // horizontal axis and are drawn wide, odd ones on the vertical axis and drawn
                // tall, so each points along its axis toward the centre.
                Place(ticks[i], Mathf.Cos(ang) * r, Mathf.Sin(ang) * r, i % 2 == 0 ? 0.22f : 0.04f,
                    i % 2 == 0 ? 0.04f : 0.22f);
            }
            Place(dot, 0f, 0f, 0.08f, 0.08f);

            // the shot and its impact
            float shot = Span(t, 0.45f, 0.75f);
            Place(hit, 0f, 0f, 0.2f + shot * 0.7f, 0.2f + shot * 0.7f);
            // The flash grows from 0.2 to 0.9 while fading over the shot window 0.45–0.75, and is
            // hidden before it.
            Tint(hit, Color.white, t >= 0.45f ? 1f - shot : 0f);

            // bullet holes around the centre, fading before the next cycle
            for (int i = 0; i < holes.Count; i++)
            {
                // Floor(T / 1.4) steps once per 1.4, the same length as the Cycle above. Each loop
                // therefore turns the three holes by a further 47° so they land somewhere new.
                float ang = (i * 120f + Mathf.Floor(T / 1.4f) * 47f) * Mathf.Deg2Rad;
                Place(holes[i], Mathf.Cos(ang) * 0.05f, Mathf.Sin(ang) * 0.05f, 0.07f, 0.07f);
                // Holes appear with the shot and fade over 0.8–1, so they are gone before the
                // angle steps.
                Tint(holes[i], Gold, t >= 0.45f ? 1f - Span(t, 0.8f, 1f) : 0f);
            }
        }
    }

    // Untouchable
    internal class UntouchableArt : RewardArt
    {
        private readonly List<Image> shots = new List<Image>();
        private readonly List<Image> pings = new List<Image>();
        private Image body;
        private Image bubble;
        private Image bubbleGlow;

        protected override Color Accent => new Color(0.35f, 0.8f, 1f);

        protected override void BuildMotif()
        {
            bubbleGlow = Img(ArtSprites.SoftCircle, Accent);
            body = Img(ArtSprites.SolidCircle, new Color(0.25f, 0.5f, 0.95f));
            bubble = Img(ArtSprites.Ring, Accent);

            for (int i = 0; i < 4; i++)
            {
                Image s = Img(ArtSprites.SolidCircle, new Color(1f, 0.85f, 0.4f));
                shots.Add(s);
                Image p = Img(ArtSprites.SoftCircle, Color.white);
                pings.Add(p);
            }
        }

        protected override void AnimateMotif(float dt)
        {
            // shots converge, the bubble flexes on each hit
            float flex = 0f;
            for (int i = 0; i < shots.Count; i++)
            {
                // Quarter-cycle offsets make the four shots strike one after another.
                float t = Cycle(1.6f, i / 4f);
                // The approach angles are 30°, 120°, 210° and 300°.
                float ang = (i * 90f + 30f) * Mathf.Deg2Rad;
                Vector2 dir = new Vector2(Mathf.Cos(ang), Mathf.Sin(ang));

                // the shots fly straight in and veer off as they bounce away
                float travel = t < 0.5f ? Mathf.Lerp(1.1f, 0.42f, t / 0.5f) : Mathf.Lerp(0.42f, 1.1f, (t - 0.5f) / 0.5f);
                // Sideways drift grows from 0 to 0.3 over the second half, which bends the
                // outbound path.
                Vector2 perp = new Vector2(-dir.y, dir.x) * (t < 0.5f ? 0f : (t - 0.5f) * 0.6f);
                Vector2 pos = dir * travel + perp;

                Place(shots[i], pos.x, pos.y, 0.09f, 0.09f);
                Tint(shots[i], t < 0.5f ? new Color(1f, 0.85f, 0.4f) : Accent, 1f);

                float hit = Span(t, 0.5f, 0.65f);
                Place(pings[i], dir.x * 0.42f, dir.y * 0.42f, 0.15f + hit * 0.4f, 0.15f + hit * 0.4f);
                Tint(pings[i], Color.white, t >= 0.5f && t < 0.65f ? 1f - hit : 0f);
                if (t >= 0.5f && t < 0.65f)
                {
                    // flex keeps the strongest current ping rather than adding them, so
                    // overlapping hits never push the bubble past full alpha. For example, a ping
                    // at hit 0.25 gives flex 0.75 and a bubble alpha of 0.925.
                    flex = Mathf.Max(flex, 1f - hit);
                }
            }

            Place(body, 0f, 0f, 0.38f, 0.38f);

            // the bubble: a steady shell that brightens when a shot lands
            Place(bubble, 0f, 0f, 0.86f, 0.86f, T * 40f);
            Tint(bubble, Accent, 0.7f + 0.3f * flex);
            Place(bubbleGlow, 0f, 0f, 1.1f, 1.1f);
            Tint(bubbleGlow, Accent, 0.2f + 0.4f * flex);
        }
    }

    // Serial Clutcher
    internal class SerialClutcherArt : RewardArt
    {
        private readonly List<RectTransform> hearts = new List<RectTransform>();

        protected override Color Accent => new Color(1f, 0.25f, 0.25f);

        protected override void BuildMotif()
        {
            for (int i = 0; i < 3; i++)
            {
                // Each heart is a group holding two round lobes and a square. AnimateMotif reads
                // them back by child index 0, 1 and 2, so these three Img calls must keep this
                // order.
                RectTransform group = Group();
                Img(ArtSprites.SolidCircle, Accent, group);
                Img(ArtSprites.SolidCircle, Accent, group);
                Img(null, Accent, group);
                hearts.Add(group);
            }
        }

        protected override void AnimateMotif(float dt)
        {
            // hearts pop in one after another, then the whole row holds
            // steady with a little heartbeat pulse on top.
            float t = Cycle(2.4f, 0f);
            for (int i = 0; i < hearts.Count; i++)
            {
                float delay = i * 0.2f;
                // The pop windows are 0–0.08, 0.2–0.28 and 0.4–0.48.
                float p = Span(t, delay, delay + 0.08f);
                float beat = 1f + 0.12f * Mathf.Max(0f, Mathf.Sin(T * 9f + i));
                // While popping, the scale heads toward 1.3; once p reaches 1 it switches to the
                // heartbeat. Max clips the negative half of the sine, so the heartbeat ranges from
                // 1 to 1.12.
                float scale = p < 1f ? Mathf.Lerp(0f, 1.3f, p) : beat;
                float fade = t > 0.9f ? 1f - Span(t, 0.9f, 1f) : 1f;
                Move(hearts[i], -0.45f + i * 0.45f, 0.02f, 0f, scale * fade);

                Place((RectTransform)hearts[i].GetChild(0), -0.07f, 0.05f, 0.18f, 0.18f);
                Place((RectTransform)hearts[i].GetChild(1), 0.07f, 0.05f, 0.18f, 0.18f);
                // A square turned 45° below the two lobes forms the heart's point.
                Place((RectTransform)hearts[i].GetChild(2), 0f, -0.04f, 0.17f, 0.17f, 45f);
            }
        }
    }

    // Marathon
    internal class MarathonArt : RewardArt
    {
        private readonly List<Image> trail = new List<Image>();
        private Image hero;

        protected override Color Accent => new Color(0.55f, 0.85f, 0.4f);

        protected override void BuildMotif()
        {
            for (int i = 0; i < 10; i++)
            {
                trail.Add(Img(ArtSprites.SolidCircle, Accent));
            }
            hero = Img(ArtSprites.SolidCircle, new Color(1f, 0.85f, 0.4f));
        }

        // The path the hero keeps running along.
        private Vector2 PathAt(float t)
        {
            // One lap takes 2.2. x runs linearly across the frame while y makes two sine arches,
            // each rising from -0.45 to a peak of 0.3.
            float u = Mathf.Repeat(t / 2.2f, 1f);
            // two hops across the frame
            float x = Mathf.Lerp(-0.7f, 0.7f, u);
            float y = -0.45f + Mathf.Sin(Mathf.Repeat(u * 2f, 1f) * Mathf.PI) * 0.75f;
            return new Vector2(x, y);
        }

        protected override void AnimateMotif(float dt)
        {
            for (int i = 0; i < trail.Count; i++)
            {
                // Each trail dot samples the path 0.07 further back than the previous one.
                float back = (i + 1) * 0.07f;
                Vector2 pos = PathAt(T - back);

                // hidden is true when looking back would land on the previous lap, whose point is
                // on the far right. The dot is hidden there instead of jumping across the frame.
                // For i = 0 this holds while the lap phase is below about 0.032.
                bool hidden = Mathf.Repeat(T / 2.2f, 1f) < back / 2.2f;
                Place(trail[i], pos.x, pos.y, 0.05f, 0.05f);
                // Alpha falls from 0.8 on the first dot to 0.08 on the last.
                Tint(trail[i], Accent, hidden ? 0f : 0.8f * (1f - i / (float)trail.Count));
            }

            Vector2 heroPos = PathAt(T);
            // A period of 1.1 is half a lap, which gives one squash per hop. stride is 1.15 at
            // each take-off and landing, making the hero tall and thin, and 1 at the top of the
            // hop.
            float stride = 1f + 0.15f * Mathf.Abs(Mathf.Cos(Mathf.Repeat(T / 1.1f, 1f) * Mathf.PI));
            Place(hero, heroPos.x, heroPos.y, 0.26f / stride, 0.26f * stride);
        }
    }

    // Underdog
    internal class UnderdogArt : RewardArt
    {
        private readonly List<Image> bullies = new List<Image>();
        private Image hero;
        private Image heroGlow;

        protected override Color Accent => new Color(0.4f, 0.75f, 1f);

        protected override void BuildMotif()
        {
            for (int i = 0; i < 3; i++)
            {
                bullies.Add(Img(ArtSprites.SolidCircle, new Color(0.2f, 0.2f, 0.3f)));
            }
            heroGlow = Img(ArtSprites.SoftCircle, Accent);
            hero = Img(ArtSprites.SolidCircle, Accent);
        }

        protected override void AnimateMotif(float dt)
        {
            // the bullies are big; our one hero starts small and swells as
            // they shrink away.
            float t = Cycle(3f, 0f);
            // swell stays 0 until t = 0.4, then eases out cubically to 1 by 0.6. Every size,
            // distance and alpha below uses swell·fade, so the whole scene eases back before the
            // loop restarts.
            float swell = t < 0.4f ? 0f : 1f - Mathf.Pow(1f - Span(t, 0.4f, 0.6f), 3f);
            float fade = t > 0.9f ? 1f - Span(t, 0.9f, 1f) : 1f;

            float heroSize = Mathf.Lerp(0.16f, 0.6f, swell * fade);
            Place(hero, 0f, -0.05f, heroSize, heroSize);
            Place(heroGlow, 0f, -0.05f, heroSize * 2f, heroSize * 2f);
            Tint(heroGlow, Accent, 0.5f * swell * fade);

            for (int i = 0; i < bullies.Count; i++)
            {
                // The bullies stand at 30°, 90° and 150°. The two side ones are also dropped by a
                // further 0.25.
                float ang = (90f + (i - 1) * 60f) * Mathf.Deg2Rad;
                // As the hero grows, the bullies move out from 0.45 to 0.75 and shrink from 0.42
                // to 0.14.
                float startDist = Mathf.Lerp(0.45f, 0.75f, swell * fade);
                float bullySize = Mathf.Lerp(0.42f, 0.14f, swell * fade);
                Place(bullies[i], Mathf.Cos(ang) * startDist, Mathf.Sin(ang) * startDist - 0.05f + (i == 1 ? 0f : -0.25f),
                    bullySize, bullySize);
                Tint(bullies[i], new Color(0.2f, 0.2f, 0.3f), Mathf.Lerp(1f, 0.5f, swell * fade));
            }
        }
    }

    // Pacifist
    internal class PacifistArt : RewardArt
    {
        private readonly List<Image> ripples = new List<Image>();
        private readonly List<Image> bullets = new List<Image>();
        private Image orb;

        protected override Color Accent => new Color(0.85f, 0.9f, 1f);

        protected override void BuildMotif()
        {
            for (int i = 0; i < 3; i++)
            {
                ripples.Add(Img(ArtSprites.Ring, Accent));
            }
            for (int i = 0; i < 3; i++)
            {
                bullets.Add(Img(ArtSprites.SolidCircle, Gold));
            }
            orb = Img(ArtSprites.SolidCircle, Color.white);
        }

        protected override void AnimateMotif(float dt)
        {
            // calm ripples spread from the orb while bullets glide past harmlessly
            for (int i = 0; i < ripples.Count; i++)
            {
                // Phases a third apart keep the rings evenly spaced. Each ring grows from 0.3 to
                // 1.4 and is transparent at full size, so its reset is not seen.
                float p = Cycle(2.4f, i / 3f);
                Place(ripples[i], -0.3f, 0f, 0.3f + p * 1.1f, 0.3f + p * 1.1f);
                Tint(ripples[i], Accent, (1f - p) * 0.6f);
            }
            Place(orb, -0.3f, 0f, 0.3f, 0.3f);

            float cycle = Cycle(1.8f, 0f);
            for (int i = 0; i < bullets.Count; i++)
            {
                // The bullets fan out at -18°, 0° and 18° from a point just right of the orb, and
                // all three travel outward from 0.1 to 1.2 together.
                float spread = (i - 1) * 18f * Mathf.Deg2Rad;
                float offZone = Mathf.Lerp(0.1f, 1.2f, cycle);
                Place(bullets[i], -0.15f + Mathf.Cos(spread) * offZone,
                    Mathf.Sin(spread) * offZone, 0.09f, 0.09f);
                // sin(cycle·π) is zero at both ends of the loop, which hides the bullets' jump
                // back to the start.
                Tint(bullets[i], Gold, Mathf.Sin(cycle * Mathf.PI));
            }
        }
    }

    // Rampage
    internal class RampageArt : RewardArt
    {
        private readonly List<Image> marks = new List<Image>();
        private Image flash;

        protected override Color Accent => new Color(0.8f, 0.3f, 1f);

        protected override void BuildMotif()
        {
            flash = Img(ArtSprites.SoftCircle, new Color(1f, 0.25f, 0.3f));
            for (int i = 0; i < 5; i++)
            {
                marks.Add(Img(null, Color.white));
            }
        }

        protected override void AnimateMotif(float dt)
        {
            float t = Cycle(2.6f, 0f);
            float fade = t > 0.88f ? 1f - Span(t, 0.88f, 1f) : 1f;

            for (int i = 0; i < 5; i++)
            {
                // The mark windows start at 0, 0.13, 0.26, 0.39 and 0.52, and each lasts 0.06. The
                // slash therefore finishes at 0.58, exactly where the flash begins.
                float started = Span(t, i * 0.13f, i * 0.13f + 0.06f);
                if (i < 4)
                {
                    // four quick strokes, then one slash across them
                    float height = 0.7f * started;
                    // Each stroke is centred at 0.35 minus half its height, so its top stays at
                    // 0.35 and it grows downward to a length of 0.7.
                    Place(marks[i], -0.33f + i * 0.22f, 0.35f - height / 2f, 0.07f, height);
                }
                else
                {
                    float height = 1.05f * started;
                    // 0.94 and 0.34 are the cosine and sine of the 20° tilt. This keeps the
                    // slash's left end fixed at (-0.55, -0.1) while it lengthens to 1.05.
                    Place(marks[i], -0.55f + height / 2f * 0.94f, -0.1f + height / 2f * 0.34f, height, 0.08f, 20f);
                }
                // Alpha snaps on as soon as a mark starts instead of fading in, and only the slash
                // is drawn red.
                Tint(marks[i], i == 4 ? new Color(1f, 0.35f, 0.4f) : Color.white, (started > 0f ? 1f : 0f) * fade);
            }

            float burst = Span(t, 0.58f, 0.8f);
            Place(flash, 0f, 0f, 0.6f + burst * 1.2f, 0.6f + burst * 1.2f);
            Tint(flash, new Color(1f, 0.25f, 0.3f), t >= 0.58f ? (1f - burst) * 0.7f * fade : 0f);
        }
    }
}
