/*
 * Looping card illustrations built entirely from UI Images, one class per card. Each class creates
 * its pieces once in Build or BuildMotif, keeps them in fields or lists, and then, every frame in
 * Animate or AnimateMotif, reads a looping phase from Cycle(period, offset) and moves, scales,
 * rotates and fades those same pieces with Place and Tint. Span is used as a 0-to-1 progress
 * through a phase window, so each effect is scripted as a set of overlapping windows within one
 * loop. The pieces are never added or removed after building, so list counts and the fixed loop
 * bounds in the animation code must stay in step with the build code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    // ----------------------------------------------------------------- Frost
    internal class ShatterArt : ElementArtBase
    {
        private Image block, glint, bullet;
        private readonly List<Image> shards = new List<Image>();
        /// <summary>
        /// One unit direction per shard, filled in Build, so the array length also sets how many
        /// shards are created.
        /// </summary>
        private readonly Vector2[] dirs = new Vector2[10];
        protected override void Build()
        {
            block = I();
            block.color = Pal.Ice;
            glint = I();
            glint.color = Color.white;
            for (var i = 0; i < dirs.Length; i++)
            {
                // Even shards are ice-coloured and odd ones white; Animate re-tints them with the
                // same alternation, so the two loops must agree.
                shards.Add(I(ArtSprites.Shard, i % 2 == 0 ? Pal.Ice : Color.white));
                // Shards are spread evenly, 36 degrees apart, with a 0.3 radian twist: shard 0
                // points at 0.3 rad and shard 5 at pi + 0.3.
                var a = i * Mathf.PI * 2f / dirs.Length + 0.3f;
                dirs[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
            }
            bullet = I(ArtSprites.SolidCircle, new Color(1f, 0.85f, 0.4f));
        }

        protected override void Animate(float dt)
        {
            var c = Cycle(2.2f, 0f);
            // The block shows before the bullet lands at 0.4 and again after 0.92, so the loop
            // ends frozen exactly as it began.
            var frozen = c < 0.4f || c > 0.92f;
            Place(block, 0f, 0f, 0.55f, 0.7f, 8f);
            Tint(block, Pal.Ice, frozen ? 0.95f : 0f);
            Place(glint, -0.12f, 0.15f, 0.06f, 0.4f, 8f);
            Tint(glint, Color.white, frozen ? 0.6f : 0f);

            // The bullet crosses from x = -1.2 to the block centre between phase 0.2 and 0.4, and
            // the tint below hides it outside that window.
            var fly = Span(c, 0.2f, 0.4f);
            Place(bullet, Mathf.Lerp(-1.2f, 0f, fly), 0f, 0.12f, 0.12f, 0f);
            Tint(bullet, new Color(1f, 0.85f, 0.4f), c < 0.4f && c > 0.2f ? 1f : 0f);

            var burst = Span(c, 0.4f, 0.85f);
            for (var i = 0; i < shards.Count; i++)
            {
                // Shards fly out radially from 0.1 to 1.0 while a quadratic drop of up to 0.4
                // bends their path downward; at burst 0.5 the radius is 0.55 and the drop 0.1.
                var off = dirs[i] * (0.1f + burst * 0.9f) +
                          Vector2.down * (burst * burst * 0.4f);
                // Spin grows with the burst, and the i * 36 term keeps each shard at a different
                // starting angle.
                Place(shards[i], off.x, off.y, 0.1f, 0.22f, burst * 400f + i * 36f);
                // Alpha falls from 1 to 0.3 as the burst completes at 0.85, holds there until 0.9,
                // then the shards vanish.
                Tint(shards[i], i % 2 == 0 ? Pal.Ice : Color.white, c >= 0.4f && c < 0.9f ? 1f - burst * 0.7f : 0f);
            }
        }
    }

    // --------------------------------------------------------------- Poison
    internal class ContagionArt : ElementArtBase
    {
        private Image host, next, cloudA, cloudB;
        private readonly List<Image> trail = new List<Image>();
        protected override void Build()
        {
            cloudA = I(ArtSprites.SoftCircle, Pal.Toxic);
            cloudB = I(ArtSprites.SoftCircle, Pal.Toxic);
            host = I(ArtSprites.SolidCircle, Pal.ToxicDeep);
            next = I(ArtSprites.SolidCircle, new Color(0.85f, 0.75f, 0.6f));
            // Ten dots trace the arc the poison takes from the host to the next body.
            for (var i = 0; i < 10; i++) trail.Add(I(ArtSprites.SolidCircle, Pal.Toxic));
        }

        protected override void Animate(float dt)
        {
            var c = Cycle(2.6f, 0f);
            var a = new Vector2(-0.55f, -0.25f);
            var b = new Vector2(0.55f, -0.25f);

            // The host's sickness fades from 1 to 0 between phase 0.3 and 0.45 as the poison
            // leaves it.
            var sick = 1f - Span(c, 0.3f, 0.45f);
            Place(host, a.x, a.y, 0.3f, 0.3f);
            // After 0.92 the host fades back in, reaching full alpha at the loop end to match sick
            // = 1 at phase 0.
            Tint(host, Pal.ToxicDeep, c < 0.92f ? sick : Span(c, 0.92f, 1f));
            Place(cloudA, a.x, a.y, 0.7f, 0.7f);
            Tint(cloudA, Pal.Toxic, 0.5f * sick);

            var travel = Span(c, 0.35f, 0.65f);
            for (var i = 0; i < trail.Count; i++)
            {
                // The divisor is Count - 1, so the first dot sits exactly on the host and the last
                // on the target; with ten dots the step is 1/9.
                var k = i / (float)(trail.Count - 1);
                // The sine term lifts the trail into an arch: at k = 0.5 the dot sits at y = -0.25
                // + 0.6 = 0.35.
                var p = Vector2.Lerp(a, b, k) + Vector2.up * Mathf.Sin(k * Mathf.PI) * 0.6f;
                Place(trail[i], p.x, p.y, 0.06f, 0.06f, 0f);
                // A dot lights once travel passes its k, so the trail grows from host to target
                // between 0.35 and 0.65, and all dots clear at 0.8.
                Tint(trail[i], Pal.Toxic, k <= travel && c < 0.8f ? 0.9f : 0f);
            }

            // Infection rises over 0.62 to 0.75 and falls over 0.92 to 1, recolouring the target
            // from beige to the host colour and back.
            var infect = Span(c, 0.62f, 0.75f) * (1f - Span(c, 0.92f, 1f));
            Place(next, b.x, b.y, 0.3f, 0.3f);
            Tint(next, Color.Lerp(new Color(0.85f, 0.75f, 0.6f), Pal.ToxicDeep, infect), 1f);
            Place(cloudB, b.x, b.y, 0.7f, 0.7f);
            Tint(cloudB, Pal.Toxic, 0.5f * infect);
        }
    }

    // ------------------------------------------------------------ Stone Skin
    internal class StoneSkinArt : CardArtAnimator
    {
        private Image ground, body, shell;
        private readonly List<Image> bullets = new List<Image>();
        private readonly List<Image> sparks = new List<Image>();
        protected override void Build()
        {
            ground = Img();
            ground.color = new Color(0.35f, 0.27f, 0.2f);
            body = Img(ArtSprites.SolidCircle, new Color(1f, 0.8f, 0.4f));
            shell = Img(ArtSprites.SolidCircle, new Color(0.55f, 0.5f, 0.45f));
            for (var i = 0; i < 2; i++)
            {
                bullets.Add(Img(ArtSprites.SolidCircle, new Color(1f, 0.85f, 0.4f)));
                sparks.Add(Img(ArtSprites.SoftCircle, Color.white));
            }
        }

        protected override void Animate(float dt)
        {
            var c = Cycle(3f, 0f);
            // The ground strip's centre sits at y = -0.62, just under the body.
            Place(ground, 0f, -0.6f + -0.02f, 2f, 0.12f);
            // The body eases in from x = -0.6 to 0 over the first quarter; at c = 0.125 smoothstep
            // gives 0.5, so x = -0.3.
            var x = c < 0.25f ? Mathf.Lerp(-0.6f, 0f, Mathf.SmoothStep(0f, 1f, c / 0.25f)) : 0f;
            Place(body, x, -0.3f, 0.5f, 0.5f);
            // The shell fades in over 0.35 to 0.5 and out over 0.9 to 1, and follows the body's x.
            var on = Span(c, 0.35f, 0.5f) * (1f - Span(c, 0.9f, 1f));
            Place(shell, x, -0.3f, 0.6f, 0.6f);
            Tint(shell, new Color(0.55f, 0.5f, 0.45f), on * 0.95f);

            for (var b = 0; b < 2; b++)
            {
                // Bullet windows are staggered by 0.13: bullet 0 approaches over 0.55 to 0.65,
                // bullet 1 over 0.68 to 0.78.
                var h = Span(c, 0.55f + b * 0.13f, 0.65f + b * 0.13f);
                // Bullet 0 comes from the right and bullet 1 from the left, mirrored through dir.
                var dir = b == 0 ? 1f : -1f;
                // Before contact the bullet closes from 1.2 to 0.32 from centre; afterwards it
                // recoils outward by up to 0.8 while rising 0.5. For bullet 0 at c = 0.725 the
                // recoil span is 0.5, giving x = 0.72 and y = -0.05.
                var bx = h < 1f
                    ? Mathf.Lerp(dir * 1.2f, dir * 0.32f, h)
                    : dir * (0.32f + Span(c, 0.65f + b * 0.13f, 0.8f + b * 0.13f) * 0.8f);
                var by = -0.3f + (h >= 1f ? Span(c, 0.65f + b * 0.13f, 0.8f + b * 0.13f) * 0.5f : 0f);
                Place(bullets[b], bx, by, 0.1f, 0.1f);
                // The bullet stays visible until 0.02 after its recoil ends, then hides until the
                // next loop.
                Tint(bullets[b], new Color(1f, 0.85f, 0.4f), c > 0.55f + b * 0.13f && c < 0.82f + b * 0.13f ? 1f : 0f);
                var s = Span(c, 0.65f + b * 0.13f, 0.72f + b * 0.13f);
                // The spark sits at the impact point and grows from 0.15 to 0.45 while fading over
                // 0.07 of the loop; the tint hides it whenever s is exactly 0 or 1.
                Place(sparks[b], dir * 0.32f, -0.3f, 0.15f + s * 0.3f, 0.15f + s * 0.3f);
                Tint(sparks[b], Color.white, s > 0f && s < 1f ? 1f - s : 0f);
            }
        }
    }

    // ------------------------------------------------------------- Updraft
    internal class UpdraftArt : CardArtAnimator
    {
        private Image ground, hero, gust;
        private readonly List<Image> enemies = new List<Image>();
        private readonly List<Image> lines = new List<Image>();
        protected override void Build()
        {
            ground = Img();
            ground.color = new Color(0.3f, 0.35f, 0.45f);
            gust = Img(ArtSprites.Ring, AirPal.Wind);
            // A null sprite gives plain rectangles, used here as thin wind streaks.
            for (var i = 0; i < 6; i++) lines.Add(Img(null, AirPal.Wind));
            for (var i = 0; i < 2; i++)
                enemies.Add(Img(ArtSprites.SolidCircle, new Color(0.95f, 0.45f, 0.4f)));
            hero = Img(ArtSprites.SolidCircle, AirPal.Hero);
        }

        protected override void Animate(float dt)
        {
            var c = Cycle(2.4f, 0f);
            Place(ground, 0f, -0.65f, 2f, 0.1f);
            // The hero hops along a sine arch peaking at 0.35, midway between phase 0.1 and 0.5.
            var leap = Mathf.Sin(Span(c, 0.1f, 0.5f) * Mathf.PI) * 0.35f;
            Place(hero, 0f, -0.45f + leap, 0.28f, 0.28f);
            var g = Span(c, 0.12f, 0.4f);
            // The ring widens from 0.3 to 1.7 and fades out over 0.12 to 0.4.
            Place(gust, 0f, -0.5f, 0.3f + g * 1.4f, 0.12f + g * 0.4f);
            Tint(gust, AirPal.Wind, c > 0.12f && c < 0.4f ? 1f - g : 0f);
            var lift = Span(c, 0.2f, 0.7f);
            for (var i = 0; i < 2; i++)
            {
                var x = i == 0 ? -0.55f : 0.55f;
                // Both enemies share one sine arch peaking 0.9 above the start at c = 0.45, and
                // spin one full turn in opposite directions.
                var y = -0.47f + Mathf.Sin(lift * Mathf.PI) * 0.9f;
                Place(enemies[i], x, y, 0.25f, 0.25f, lift * 360f * (i == 0 ? -1 : 1));
            }
            for (var i = 0; i < lines.Count; i++)
            {
                // Each streak runs on its own 0.4-second loop, staggered by i / 6, so they rise
                // continuously rather than in unison.
                var f = Cycle(0.4f, i / 6f);
                // Streaks 0 to 2 group under the left enemy and 3 to 5 under the right, spread by
                // -0.1, 0 and 0.1; streak 4 lands at x = 0.55.
                var x = (i < 3 ? -0.55f : 0.55f) + ((i % 3) - 1) * 0.1f;
                Place(lines[i], x, -0.5f + f * 0.6f, 0.025f, 0.2f);
                // Streaks show only between 0.2 and 0.55 of the main loop and fade as each one
                // rises.
                Tint(lines[i], AirPal.Wind, c > 0.2f && c < 0.55f ? (1f - f) * 0.8f : 0f);
            }
        }
    }

    // ----------------------------------------------------------------- Void
    internal class HollowArt : CardArtAnimator
    {
        private Image body, halo;
        private readonly List<Image> bullets = new List<Image>();
        private readonly List<Image> pops = new List<Image>();
        protected override void Build()
        {
            halo = Img(ArtSprites.SoftCircle, VoidPal.Purple);
            body = Img(ArtSprites.SolidCircle, new Color(0.75f, 0.65f, 0.95f));
            for (var i = 0; i < 4; i++)
            {
                bullets.Add(Img(ArtSprites.SolidCircle, new Color(1f, 0.85f, 0.4f)));
                pops.Add(Img(ArtSprites.SoftCircle, Color.white));
            }
        }

        protected override void Animate(float dt)
        {
            // Body alpha wavers between 0.35 and 0.75.
            var flicker = 0.55f + 0.2f * Mathf.Sin(T * 7f);
            Place(halo, 0f, 0f, 1f, 1f);
            Tint(halo, VoidPal.Purple, 0.5f);
            Place(body, 0f, 0f, 0.42f, 0.42f);
            Tint(body, new Color(0.75f, 0.65f, 0.95f), flicker);

            for (var i = 0; i < 4; i++)
            {
                // Each bullet has its own two-second loop, offset by a quarter, so shots arrive
                // one after another.
                var c = Cycle(2f, i / 4f);
                var last = i == 3;
                // The first three bullets cover 1.2 to 0.21 in the first half of their loop and
                // stop; the last crosses from 1.2 to -1.2 over its whole loop. Bullet 0 at c =
                // 0.25 is at 1.2 - 0.5 * 0.99 = 0.705.
                var x = Mathf.Lerp(1.2f, last ? -1.2f : 0.21f, last ? c : Mathf.Min(1f, c / 0.5f));
                Place(bullets[i], x, 0.02f * (i - 1.5f), 0.1f, 0.1f);
                // Only the last bullet passes through the body, dimming to 0.3 while within 0.2 of
                // the centre.
                var vanish = last && Mathf.Abs(x) < 0.2f;
                Tint(
                    bullets[i],
                    last ? VoidPal.Edge : new Color(1f, 0.85f, 0.4f),
                    last ? (vanish ? 0.3f : 1f) : (c < 0.5f ? 1f : 0f)
                );
                // A pop grows and fades at x = 0.21, where the stopped bullets land, over 0.5 to
                // 0.6; the last bullet has none.
                var pop = Span(c, 0.5f, 0.6f);
                Place(pops[i], 0.21f, 0f, 0.1f + pop * 0.3f, 0.1f + pop * 0.3f);
                Tint(pops[i], Color.white, !last && c >= 0.5f && c < 0.6f ? 1f - pop : 0f);
            }
        }
    }

    // ----------------------------------------------------------- Void rounds
    internal class RiftRoundsArt : CardArtAnimator
    {
        private Image wall, bullet, tear, shard, target, hit;
        protected override void Build()
        {
            wall = Img();
            wall.color = new Color(0.35f, 0.3f, 0.4f);
            bullet = Img(ArtSprites.SolidCircle, new Color(1f, 0.85f, 0.4f));
            target = Img(ArtSprites.SolidCircle, new Color(0.95f, 0.45f, 0.4f));
            tear = Img(ArtSprites.SolidCircle, VoidPal.Deep);
            shard = Img(ArtSprites.Shard, VoidPal.Edge);
            hit = Img(ArtSprites.SoftCircle, VoidPal.Purple);
        }

        protected override void Animate(float dt)
        {
            var c = Cycle(2.2f, 0f);
            Place(wall, -0.75f, 0f, 0.15f, 1.5f);
            // The bullet flies left from 0.2 to -0.66, reaching the wall during the first quarter
            // of the loop.
            var fly = Span(c, 0f, 0.25f);
            Place(bullet, Mathf.Lerp(0.2f, -0.66f, fly), 0.4f, 0.1f, 0.1f);
            Tint(bullet, new Color(1f, 0.85f, 0.4f), c < 0.25f ? 1f : 0f);

            var tp = new Vector2(0.45f, -0.35f);
            Place(target, tp.x, tp.y, 0.3f, 0.3f);
            // The tear opens and closes along a sine arch over 0.25 to 0.75.
            var spawn = Mathf.Sin(Span(c, 0.25f, 0.75f) * Mathf.PI);
            // The offset cancels the target position, so the tear sits at the origin.
            var bp = tp + new Vector2(-0.45f, 0.35f);
            // The 0.001 keeps the tear's size from reaching exactly zero when spawn is 0.
            Place(tear, bp.x, bp.y, 0.12f * spawn + 0.001f, 0.45f * spawn + 0.001f, -30f);
            Tint(tear, VoidPal.Deep, spawn > 0.01f ? 1f : 0f);

            // The shard travels from the tear to the target over 0.38 to 0.5; it is shown from
            // 0.36 to 0.55, so it rests briefly at each end.
            var back = Span(c, 0.38f, 0.5f);
            var p = Vector2.Lerp(bp, tp, back);
            Place(shard, p.x, p.y, 0.08f, 0.24f, -135f);
            Tint(shard, VoidPal.Edge, c > 0.36f && c < 0.55f ? 1f : 0f);
            // The impact glow grows and fades over 0.5 to 0.7 after the shard arrives.
            var h = Span(c, 0.5f, 0.7f);
            Place(hit, tp.x, tp.y, 0.3f + h * 0.5f, 0.3f + h * 0.5f);
            Tint(hit, VoidPal.Purple, c >= 0.5f && c < 0.7f ? 1f - h : 0f);
        }
    }

    // -------------------------------------------- Pyromaniac (Fire reward)
    internal class PyromaniacArt : RewardArt
    {
        protected override Color Accent { get { return new Color(1f, 0.45f, 0.15f); } }
        private readonly List<Image> targets = new List<Image>();
        private readonly List<Flame> flames = new List<Flame>();
        protected override void BuildMotif()
        {
            for (var i = 0; i < 3; i++)
            {
                targets.Add(Img(ArtSprites.SolidCircle, new Color(0.9f, 0.75f, 0.55f)));
                // Each Flame is handed this animator and a factory that creates its images through
                // Img.
                flames.Add(new Flame(this, (sp, col) => Img(sp, col)));
            }
        }

        protected override void AnimateMotif(float dt)
        {
            var c = Cycle(2.6f, 0f);
            for (var i = 0; i < 3; i++)
            {
                var x = -0.45f + i * 0.45f;
                // Targets ignite in turn, over 0.1 to 0.2, 0.28 to 0.38 and 0.46 to 0.56.
                var on = Span(c, 0.1f + i * 0.18f, 0.2f + i * 0.18f);
                var fed = c > 0.7f && c < 0.9f;
                Place(targets[i], x, -0.25f, 0.28f, 0.28f);
                Tint(targets[i], Color.Lerp(new Color(0.9f, 0.75f, 0.55f), new Color(0.6f, 0.25f, 0.1f), on), 1f);
                // Flame size follows on, jumps from 0.45 to 0.65 between 0.7 and 0.9, and the last
                // argument fades every flame out over 0.9 to 1.
                flames[i].Set(Place, x, -0.3f, (fed ? 0.65f : 0.45f) * on, T + i, on * (1f - Span(c, 0.9f, 1f)));
            }
        }
    }
    // ------------------------------------------- Overload (Lightning reward)
    internal class OverloadArt : RewardArt
    {
        protected override Color Accent { get { return new Color(0.55f, 0.85f, 1f); } }
        private readonly List<Image> cells = new List<Image>();
        private readonly List<Image> bolts = new List<Image>();
        private Image shell, cap, burst;
        protected override void BuildMotif()
        {
            burst = Img(ArtSprites.SoftCircle, Color.white);
            shell = Img();
            shell.color = new Color(0.2f, 0.25f, 0.35f);
            cap = Img();
            cap.color = new Color(0.6f, 0.65f, 0.75f);
            for (var i = 0; i < 4; i++) cells.Add(Img(null, Accent));
            for (var i = 0; i < 6; i++) bolts.Add(Img(null, Color.white));
        }

        protected override void AnimateMotif(float dt)
        {
            var c = Cycle(2.2f, 0f);
            Place(shell, 0f, -0.05f, 0.42f, 0.8f);
            Place(cap, 0f, 0.39f, 0.18f, 0.08f);

            // One cell fills per 0.14 of the loop, capped at four; at c = 0.3 progress is
            // floor(2.14) = 2, and all four are lit from 0.56.
            var progress = Mathf.Min(4, Mathf.FloorToInt(c / 0.14f));
            // From 0.6 the full battery pulses and detonates.
            var full = c >= 0.6f;
            for (var i = 0; i < 4; i++)
            {
                Place(cells[i], 0f, -0.36f + i * 0.19f, 0.32f, 0.15f);
                Tint(cells[i], Accent, i < progress ? (full ? 0.7f + 0.3f * Mathf.Sin(T * 30f) : 1f) : 0.12f);
            }

            // The burst grows from 0.4 to 1.8 over 0.6 to 0.85, fading as it grows.
            var det = Span(c, 0.6f, 0.85f);
            Place(burst, 0f, 0.1f, 0.4f + det * 1.4f, 0.4f + det * 1.4f);
            Tint(burst, Color.white, full ? (1f - det) * 0.7f : 0f);
            for (var i = 0; i < bolts.Count; i++)
            {
                // Six bolts point at 30, 90, 150, 210, 270 and 330 degrees.
                var ang = (i * 60f + 30f) * Mathf.Deg2Rad;
                // Each bolt sits at 0.35 + length/2 along its direction, so its inner end stays
                // 0.35 out horizontally (0.45 vertically) while its length grows from 0.25 to 0.6.
                var length = 0.25f + det * 0.35f;
                var d = new Vector2(Mathf.Cos(ang), Mathf.Sin(ang));
                // Each frame adds a random tilt of up to 10 degrees either way, so the bolts
                // jitter.
                Place(bolts[i],
                    d.x * (0.35f + length / 2f), 0.05f + d.y * (0.45f + length / 2f),
                    length, 0.03f, ang * Mathf.Rad2Deg + UnityEngine.Random.Range(-10f, 10f));
                // Bolts show only between 0.6 and 0.85.
                Tint(bolts[i], Color.white, full && c < 0.85f ? 1f : 0f);
            }
        }
    }

    // ------------------------------------------ Cold-Blooded (Ice reward)
    internal class ColdBloodedArt : RewardArt
    {
        private RectTransform heart;
        private Image frost, crack;
        protected override Color Accent { get { return new Color(0.55f, 0.85f, 1f); } }
        protected override void BuildMotif()
        {
            frost = Img(ArtSprites.SoftCircle, Accent);
            // The heart's three children are reached later by child index 0, 1 and 2, so the order
            // of the three Img calls below matters.
            heart = Group();
            Img(ArtSprites.SolidCircle, Color.white, heart); // two lobes
            Img(ArtSprites.SolidCircle, Color.white, heart);
            Img(null, Color.white, heart);                   // the point
            crack = Img(null, Color.white);
        }

        protected override void AnimateMotif(float dt)
        {
            var c = Cycle(3f, 0f);
            var chill = Span(c, 0.1f, 0.6f);
            // The heartbeat swells the heart by up to 12 percent, weakening as chill rises and
            // stopping once chill reaches 1.
            var beat = chill < 1f ? 1f + 0.12f * Mathf.Max(0f, Mathf.Sin(T * 8f)) * (1f - chill) : 1f;
            Move(heart, 0f, 0.02f, 0f, 1.6f * beat);
            Place((RectTransform)heart.GetChild(0), -0.07f, 0.05f, 0.18f, 0.18f);
            Place((RectTransform)heart.GetChild(1), 0.07f, 0.05f, 0.18f, 0.18f);
            // The point is a square turned 45 degrees, set below the two lobes.
            Place((RectTransform)heart.GetChild(2), 0f, -0.04f, 0.17f, 0.17f, 45f);
            var col = Color.Lerp(new Color(0.95f, 0.25f, 0.3f), new Color(0.7f, 0.92f, 1f), chill);
            // Every child of the heart is recoloured each frame, from red at chill 0 to pale blue
            // at chill 1.
            foreach (Transform ch in heart)
                ch.GetComponent<Image>().color = col;
            Place(frost, 0f, 0.02f, 0.7f + chill * 0.5f, 0.7f + chill * 0.5f);
            Tint(frost, Accent, 0.2f + chill * 0.4f);

            // The crack grows over 0.7 to 0.8 and fades over 0.92 to 1.
            var crk = Span(c, 0.7f, 0.8f);
            Place(crack, 0f, 0.02f, 0.02f, 0.4f * crk, 15f);
            Tint(crack, new Color(0.2f, 0.4f, 0.7f), c >= 0.7f ? 1f - Span(c, 0.92f, 1f) : 0f);
        }
    }

    // ----------------------------------------- Plague Doctor (Poison reward)
    internal class PlagueDoctorArt : RewardArt
    {
        private Image crossV, crossH, glow, slash;
        protected override Color Accent { get { return new Color(0.45f, 1f, 0.3f); } }
        private readonly List<Image> bubbles = new List<Image>();
        protected override void BuildMotif()
        {
            glow = Img(ArtSprites.SoftCircle, Color.white);
            crossV = Img();
            crossV.color = Color.white;
            crossH = Img();
            crossH.color = Color.white;
            for (var i = 0; i < 7; i++) bubbles.Add(Img(ArtSprites.SolidCircle, Accent));
            slash = Img();
            slash.color = new Color(0.25f, 0.6f, 0.15f);
        }

        protected override void AnimateMotif(float dt)
        {
            var c = Cycle(2.6f, 0f);
            // Flush rises over 0 to 0.3, holds at 1 until 0.35, then falls over 0.35 to 0.6.
            var flush = c < 0.35f ? Span(c, 0f, 0.3f) : 1f - Span(c, 0.35f, 0.6f);

            var decay = Color.Lerp(new Color(0.4f, 0.5f, 0.4f), new Color(0.4f, 1f, 0.6f), flush);
            Place(crossV, 0f, 0f, 0.18f, 0.6f);
            Tint(crossV, decay, 1f);
            Place(crossH, 0f, 0f, 0.6f, 0.18f);
            Tint(crossH, decay, 1f);
            Place(glow, 0f, 0f, 0.9f, 0.9f);
            Tint(glow, new Color(0.6f, 1f, 0.7f), flush * 0.5f);

            for (var i = 0; i < bubbles.Count; i++)
            {
                // Bubbles cycle every 1.2 seconds, staggered by 1/7.
                var b = Cycle(1.2f, i / 7f);
                // Each bubble sits 51 degrees from the previous one, so seven cover nearly a full
                // circle.
                var a = i * 51f * Mathf.Deg2Rad;
                // Bubbles drift inward from radius 0.55 to 0.1, their alpha falling from 1 to 0.2
                // after phase 0.3.
                var r = Mathf.Lerp(0.55f, 0.1f, b);
                Place(bubbles[i], Mathf.Cos(a) * r, Mathf.Sin(a) * r, 0.08f, 0.08f);
                Tint(bubbles[i], Accent, c > 0.3f ? 0.8f * (1f - b) + 0.2f : 0f);
            }

            // The slash grows across over 0.55 to 0.65 and fades out over 0.9 to 1.
            var cut = Span(c, 0.55f, 0.65f);
            Place(slash, 0f, 0f, 0.9f * cut, 0.07f, -45f);
            Tint(slash, new Color(0.25f, 0.6f, 0.15f), c >= 0.55f ? 1f - Span(c, 0.9f, 1f) : 0f);
        }
    }

    // ------------------------------------------------------------ Landslide
    internal class LandslideArt : RewardArt
    {
        private Image slope;
        protected override Color Accent { get { return new Color(0.75f, 0.55f, 0.35f); } }
        private readonly List<Image> rocks = new List<Image>();
        protected override void BuildMotif()
        {
            slope = Img();
            slope.color = new Color(0.35f, 0.25f, 0.18f);
            for (var i = 0; i < 4; i++) rocks.Add(Img(ArtSprites.SolidCircle, new Color(0.55f, 0.42f, 0.3f)));
        }

        protected override void AnimateMotif(float dt)
        {
            // The slope bar is tilted -30 degrees, descending to the right.
            Place(slope, 0f, -0.1f, 1.6f, 0.08f, -30f);
            var hill = 30f * Mathf.Deg2Rad;
            for (var i = 0; i < rocks.Count; i++)
            {
                var p = Cycle(1.6f, i / 4f);
                var x = Mathf.Lerp(-0.65f, 0.7f, p);
                // Rocks follow the line y = -0.1 - x tan 30, held 0.12 above it, plus four bounces
                // of up to 0.08 per pass; at x = 0 the rock sits at 0.02 plus the bounce.
                var y = -0.1f - x * Mathf.Tan(hill) + 0.12f + Mathf.Abs(Mathf.Sin(p * Mathf.PI * 4f)) * 0.08f;
                // Rocks alternate between sizes 0.14 and 0.20.
                var size = 0.14f + (i % 2) * 0.06f;
                // Each rock makes two full turns per pass.
                Place(rocks[i], x, y, size, size * 0.85f, -p * 720f);
                // Rocks fade in and out over the first and last eighth of each pass; at p = 0.0625
                // alpha is 0.5.
                Tint(rocks[i], new Color(0.55f, 0.42f, 0.3f), Mathf.Clamp01(Mathf.Min(p, 1f - p) * 8f));
            }
        }
    }
}
