/*
 * Shared frame for the reward cards. Build creates an accent glow and two gold arcs, calls the
 * subclass's BuildMotif, then adds four glints. Animate updates those same images in the same
 * order around its call to AnimateMotif. A subclass supplies only Accent and the two motif
 * methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    // Shared scaffolding for the reward cards: a golden seal that they all
    // wear, plus a small distinct motif each.
    internal abstract class RewardArt : CardArtAnimator
    {
        protected static readonly Color Gold = new Color(1f, 0.82f, 0.25f);

        private Image back;
        private Image arcA;
        private Image arcB;
        private readonly List<Image> glints = new List<Image>();

        protected abstract Color Accent { get; }

        protected abstract void BuildMotif();
        protected abstract void AnimateMotif(float dt);

        protected override void Build()
        {
            back = Img(ArtSprites.SoftCircle, Accent);

            arcA = Arc();
            arcB = Arc();

            BuildMotif();

            for (int i = 0; i < 4; i++)
            {
                glints.Add(Img(ArtSprites.Shard, Color.white));
            }
        }

        private Image Arc()
        {
            Image a = Img(ArtSprites.Ring, Gold);
            a.type = Image.Type.Filled;
            a.fillMethod = Image.FillMethod.Radial360;
            // Each arc is a filled radial ring showing 38% of its circle. Two of them placed 180°
            // apart read as a broken seal.
            a.fillAmount = 0.38f;
            return a;
        }

        protected override void Animate(float dt)
        {
            Place(back, 0f, 0f, 1.9f, 1.9f);
            Tint(back, Accent, 0.3f);

            Place(arcA, 0f, 0f, 1.75f, 1.75f, T * 30f);
            Place(arcB, 0f, 0f, 1.75f, 1.75f, 180f + T * 30f);
            Tint(arcA, Gold, 0.8f);
            Tint(arcB, Gold, 0.8f);

            AnimateMotif(dt);

            for (int i = 0; i < glints.Count; i++)
            {
                // Max clips the negative half of the sine, so each glint is dark about half the
                // time. The 1.6 offsets stagger the four glints.
                float phase = Mathf.Max(0f, Mathf.Sin(T * 2.2f + i * 1.6f));
                float ang = (i * 90f + 45f + T * 30f) * Mathf.Deg2Rad;
                // This radius is half the arcs' size of 1.75, so the glints ride the seal ring.
                // They turn at the same T·30 rate as the arcs.
                const float radius = 0.875f;
                Place(glints[i], Mathf.Cos(ang) * radius, Mathf.Sin(ang) * radius,
                    0.08f * phase, 0.18f * phase);
                Tint(glints[i], Color.white, phase);
            }
        }
    }
}
