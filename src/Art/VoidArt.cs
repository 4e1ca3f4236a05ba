/*
 * Three card animations built on CardArtAnimator, plus a shared palette. Each creates its Image
 * pieces in Build, then places and tints them in Animate. UnmakeArt and PhaseRoundsArt work out
 * every frame from a Cycle value and T. OblivionArt keeps an angle, a distance and a speed for
 * each debris chunk, advances them with dt, and rerolls them with Random.Range when a chunk
 * reaches the centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    /// <summary>
    /// The shared colours: Deep fills the void and darkens eroded matter, Purple is used for glows
    /// and the rift, and Edge for rims, trails and ripples.
    /// </summary>
    internal static class VoidPal
    {
        public static readonly Color Deep = new Color(0.06f, 0.01f, 0.12f);
        public static readonly Color Purple = new Color(0.50f, 0.20f, 0.85f);
        public static readonly Color Edge = new Color(0.85f, 0.50f, 1f);
    }

    internal class UnmakeArt : CardArtAnimator
    {
        private readonly System.Collections.Generic.List<Image> motes = new System.Collections.Generic.List<Image>();
        private Image ground;
        private Image block;
        private Image outline;
        private Image rift;
        private Image cursor;
        /// <summary>
        /// One unit direction per mote, spaced evenly around a circle at 36 degrees apart for ten
        /// motes.
        /// </summary>
        private readonly Vector2[] moteDir = new Vector2[10];

        protected override void Build()
        {
            ground = Img(null, new Color(0.30f, 0.25f, 0.35f));
            outline = Img(ArtSprites.Ring, VoidPal.Edge);
            block = Img(null, new Color(0.45f, 0.40f, 0.50f));
            rift = Img(ArtSprites.SoftCircle, VoidPal.Purple);
            for (int i = 0; i < moteDir.Length; i++)
            {
                motes.Add(Img(i % 2 == 0 ? ArtSprites.Shard : ArtSprites.SolidCircle,
                    i % 2 == 0 ? VoidPal.Purple : VoidPal.Deep));
                float a = i * Mathf.PI * 2f / moteDir.Length;
                moteDir[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
            }
            cursor = Img(ArtSprites.Shard, Color.white);
        }

        protected override void Animate(float dt)
        {
            float cycle = Cycle(2.6f);
            Place(ground, 0f, -0.65f, 2f, 0.2f);
            Vector2 at = new Vector2(0f, 0.05f);

            // Opens, then the MATTER is taken — it does not shatter, it erodes inward. From 0.92
            // nothing is taken, so the block is whole again as it fades back in.
            float take = cycle < 0.92f ? Span(cycle, 0.25f, 0.45f) : 0f;
            // eaten shrinks the block as 1 - take², so erosion starts slowly and finishes fast.
            // For example, take = 0.5 leaves 75% of the size.
            float eaten = 1f - take * take;
            // Marks the stretch where the block is hidden and only the pulsing outline shows.
            bool revealed = cycle >= 0.45f && cycle < 0.92f;
            Place(block, at.x, at.y, 0.9f * eaten, 0.4f * eaten);
            // The block darkens toward Deep as it is taken. It is opaque before 0.45 and hidden
            // from 0.45 until 0.92. At 0.92 take is forced to 0, so eaten is 1 and the block is
            // back at full size.
            Tint(block, Color.Lerp(new Color(0.45f, 0.40f, 0.50f), VoidPal.Deep, take),
                cycle < 0.45f || cycle >= 0.92f ? 1f : 0f);
            // From 0.92 onward this later Tint call gives the block its undarkened colour, with
            // alpha rising across 0.92 to 1.
            if (cycle >= 0.92f)
                Tint(block, new Color(0.45f, 0.40f, 0.50f), Span(cycle, 0.92f, 1f));

            Place(outline, at.x, at.y, 1f, 0.5f);
            Tint(outline, VoidPal.Edge, revealed ? 0.25f + 0.15f * Mathf.Sin(T * 6f) : 0f);

            // The sine over the 0.25 to 0.6 window peaks near 0.425 and returns to 0. Over that
            // window the rift grows from 0.2 to 0.8 and shrinks back, with its alpha following the
            // same curve.
            float swell = cycle >= 0.25f && cycle < 0.6f
                ? Mathf.Sin(Span(cycle, 0.25f, 0.6f) * Mathf.PI) : 0f;
            Place(rift, at.x, at.y, 0.2f + swell * 0.6f, 0.2f + swell * 0.6f);
            Tint(rift, VoidPal.Purple, swell);

            for (int i = 0; i < motes.Count; i++)
            {
                // Motes start 0.92 from the centre and close to 0.02 as take reaches 1. Their y
                // offset is scaled by 0.6 so the ring is an ellipse. They are visible only while
                // the block is being taken, from 0.25 to 0.45.
                float dist = (1f - take) * 0.9f + 0.02f;
                Place(motes[i], at.x + moteDir[i].x * dist, at.y + moteDir[i].y * dist * 0.6f,
                    0.06f, 0.1f, T * 200f + i * 36f);
                Tint(motes[i], i % 2 == 0 ? VoidPal.Purple : VoidPal.Deep,
                    cycle >= 0.25f && cycle < 0.45f ? 1f : 0f);
            }

            // The cursor glides in from (0.7, -0.4) to just right of the block over the first 0.2
            // of the cycle. It then stays there, and during 0.5 to 0.8 it slides away by (0.3,
            // -0.3).
            Vector2 curPos = cycle < 0.2f
                ? Vector2.Lerp(new Vector2(0.7f, -0.4f), at + new Vector2(0.1f, -0.05f), Span(cycle, 0f, 0.2f))
                : at + new Vector2(0.1f, -0.05f) + new Vector2(0.3f, -0.3f) * Span(cycle, 0.5f, 0.8f);
            Place(cursor, curPos.x, curPos.y - 0.06f, 0.08f, 0.17f, 25f);
        }
    }

    internal class PhaseRoundsArt : CardArtAnimator
    {
        private readonly System.Collections.Generic.List<Image> trail = new System.Collections.Generic.List<Image>();
        private readonly System.Collections.Generic.List<Image> ripples = new System.Collections.Generic.List<Image>();
        private Image wall;
        private Image wallEdge;
        private Image bullet;
        private Image ghost;

        protected override void Build()
        {
            for (int i = 0; i < 5; i++) trail.Add(Img(ArtSprites.SolidCircle, VoidPal.Edge));
            wall = Img(null, new Color(0.35f, 0.30f, 0.40f));
            wallEdge = Img(null, VoidPal.Purple);
            for (int i = 0; i < 2; i++) ripples.Add(Img(ArtSprites.Ring, VoidPal.Edge));
            ghost = Img(ArtSprites.SoftCircle, VoidPal.Purple);
            bullet = Img(ArtSprites.SolidCircle, Color.white);
        }

        protected override void Animate(float dt)
        {
            Place(wall, 0f, 0f, 0.30f, 1.6f);
            float cycle = Cycle(1.6f);
            // The bullet crosses from -1.2 to 1.2 once per cycle. It counts as phased while |x| <
            // 0.2, that is for cycle between about 0.417 and 0.583.
            float x = Mathf.Lerp(-1.2f, 1.2f, cycle);
            bool phased = Mathf.Abs(x) < 0.2f;

            // Wall overlay, brighter while the bullet is inside.
            Place(wallEdge, 0f, 0f, 0.32f, 1.62f);
            Tint(wallEdge, VoidPal.Purple, phased ? 0.6f : 0.15f);

            Place(bullet, x, 0.05f, 0.14f, 0.14f);
            // Inside the wall the bullet dims to 0.25 while its purple glow brightens to 0.9.
            Tint(bullet, Color.white, phased ? 0.25f : 1f);
            Place(ghost, x, 0.05f, 0.35f, 0.35f);
            Tint(ghost, VoidPal.Purple, phased ? 0.9f : 0.3f);
            for (int i = 0; i < trail.Count; i++)
            {
                // Each trail dot lags 0.12 further behind and is 0.012 smaller than the one
                // before. A dot inside the wall drops to a third of its alpha, and the factor 1 -
                // i/5 fades the tail from 1 to 0.2.
                float tx = x - (i + 1) * 0.12f;
                Place(trail[i], tx, 0.05f, 0.08f - i * 0.012f, 0.08f - i * 0.012f);
                Tint(trail[i], VoidPal.Edge, (Mathf.Abs(tx) < 0.2f ? 0.2f : 0.6f) * (1f - i / 5f));
            }

            // A ripple on each face of the wall as the bullet passes through.
            for (int i = 0; i < ripples.Count; i++)
            {
                float px = i == 0 ? -0.15f : 0.15f;
                // The entry ripple sits on the left face at -0.15 and spans 0.42 to 0.6. The exit
                // ripple sits on the right face and spans 0.55 to 0.75, so the two overlap. Each
                // shows only strictly inside its window and fades as it grows.
                float rt = i == 0 ? Span(cycle, 0.42f, 0.6f) : Span(cycle, 0.55f, 0.75f);
                Place(ripples[i], px, 0.05f, 0.1f + rt * 0.6f, 0.2f + rt * 1.2f);
                Tint(ripples[i], VoidPal.Edge, rt > 0f && rt < 1f ? 1f - rt : 0f);
            }
        }
    }

    internal class OblivionArt : CardArtAnimator
    {
        private readonly System.Collections.Generic.List<Image> chunks = new System.Collections.Generic.List<Image>();
        private readonly Vector3[] chunkState = new Vector3[8]; // x = angle, y = distance, z = speed
        private Image glow;
        private Image tear;
        private Image tearEdge;

        protected override void Build()
        {
            glow = Img(ArtSprites.SoftCircle, VoidPal.Purple);
            tearEdge = Img(ArtSprites.SolidCircle, VoidPal.Edge);
            tear = Img(ArtSprites.SolidCircle, VoidPal.Deep);
            for (int i = 0; i < chunkState.Length; i++)
            {
                chunks.Add(Img(null, new Color(0.45f, 0.40f, 0.50f)));
                // Starting distances run from 0.4 to 1.1, so debris is already spread along the
                // spiral on the first frame. Respawns use the narrower outer band of 0.9 to 1.15.
                chunkState[i] = new Vector3(Random.Range(0f, Mathf.PI * 2f),
                    Random.Range(0.4f, 1.1f), Random.Range(0.15f, 0.3f));
            }
        }

        protected override void Animate(float dt)
        {
            // The tear throbs slowly.
            float beat = 1f + 0.1f * Mathf.Sin(T * 1.7f);
            Place(glow, 0f, 0f, 1.8f * beat, 1.8f * beat);
            Tint(glow, VoidPal.Purple, 0.45f);

            // The rim, drawn a little larger than the void itself, so the edge reads at card
            // scale instead of collapsing into the same dark disc as the fill.
            Place(tearEdge, 0f, 0f, 0.36f * beat, 1.05f * beat, 12f);
            Tint(tearEdge, VoidPal.Edge, 0.9f);
            // The void is 0.30 by 0.98 against the rim's 0.36 by 1.05, which leaves a thin band of
            // the rim visible around it. Both use the same beat and 12 rotation.
            Place(tear, 0f, 0f, 0.30f * beat, 0.98f * beat, 12f);

            // Debris spiralling into the tear and fading as it nears it.
            for (int i = 0; i < chunks.Count; i++)
            {
                Vector3 s = chunkState[i];
                // Inward speed rises as the chunk nears the centre: the factor 1.2 - 0.5y is 0.7
                // at y = 1 and 1.15 at y = 0.1. The angle advances a steady 0.6 per unit of dt.
                s.y -= s.z * dt * (1.2f - s.y * 0.5f);
                s.x += dt * 0.6f;
                // Once inside 0.08 the chunk is rerolled with a new angle, an outer distance and a
                // new speed.
                if (s.y < 0.08f)
                {
                    s = new Vector3(Random.Range(0f, Mathf.PI * 2f), Random.Range(0.9f, 1.15f),
                        Random.Range(0.15f, 0.3f));
                }
                chunkState[i] = s;

                // alpha is 1 beyond a distance of 0.4 and falls toward the centre. It sets the
                // size and colour, not the tint alpha. For example, y = 0.2 gives alpha 0.5, size
                // 0.1, and a colour halfway to Deep.
                float alpha = Mathf.Clamp01(s.y / 0.4f);
                float size = 0.16f * alpha + 0.02f;
                // The y position is scaled by 0.8 so the orbit is an ellipse, and the chunk's
                // rotation follows its angle.
                Place(chunks[i], Mathf.Cos(s.x) * s.y, Mathf.Sin(s.x) * s.y * 0.8f, size, size * 0.6f,
                    s.x * 120f);
                // (1.15 - y) / 0.25 is zero at the farthest respawn point and full by the nearest,
                // 0.9, so respawned chunks fade in rather than pop.
                Tint(chunks[i], Color.Lerp(VoidPal.Deep, new Color(0.45f, 0.40f, 0.50f), alpha),
                    Mathf.Clamp01((1.15f - s.y) / 0.25f));
            }
        }
    }
}
