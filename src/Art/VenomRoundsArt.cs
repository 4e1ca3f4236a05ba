/*
 * Draws a downward fang over a glowing pool. Three drops fall from 0.35 to -0.6 on staggered
 * 1.2-period cycles. Five ring bubbles rise and fade on staggered 1.5-period cycles.
 */
using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>Green venom drips off a fang and pools, bubbles rising.</summary>
  internal class VenomRoundsArt : ElementArtBase
  {
    private readonly List<Image> drops = new List<Image>();
    private readonly List<Image> bubbles = new List<Image>();
    private Image fang, pool, poolGlow;

    protected override void Build()
    {
      fang = I(ArtSprites.Shard, Color.white);
      poolGlow = I(ArtSprites.SoftCircle, Pal.Toxic);
      pool = I(ArtSprites.SolidCircle, Pal.ToxicDeep);
      for (int i = 0; i < 3; i++)
        drops.Add(I(ArtSprites.SolidCircle, Pal.Toxic));
      for (int i = 0; i < 5; i++)
        bubbles.Add(I(ArtSprites.Ring, Pal.Toxic));
    }

    protected override void Animate(float dt)
    {
      Place(fang, 0f, 0.60f, 0.2f, 0.5f, 180f);
      Place(poolGlow, 0f, -0.62f, 1.6f, 0.5f);
      CardArtAnimator.Tint(poolGlow, Pal.Toxic, 0.45f);
      Place(pool, 0f, -0.65f, 1.3f, 0.22f);

      for (int i = 0; i < drops.Count; i++)
      {
        float p = Cycle(1.2f, i / 3f);
        // Squaring p makes the drops speed up as they fall. At p = 0.5 a drop has covered only a
        // quarter of the way, at y of about 0.11.
        float fy = Mathf.Lerp(0.35f, -0.6f, p * p);
        Place(drops[i], 0f, fy, 0.09f, 0.12f + p * 0.05f); // stretched as it falls
        // The drop is hidden for the last 5% of its cycle, at the pool, before it wraps back to
        // the fang.
        CardArtAnimator.Tint(drops[i], Pal.Toxic, p < 0.95f ? 1f : 0f);
      }
      for (int i = 0; i < bubbles.Count; i++)
      {
        float p = Cycle(1.5f, i / 5f);
        // Each bubble rises 0.25 above the pool and doubles in size from 0.06 to 0.12. Its alpha
        // falls to 0 as it rises.
        Place(bubbles[i], -0.45f + i * 0.22f, -0.6f + p * 0.25f, 0.06f + p * 0.06f, 0.06f + p * 0.06f);
        CardArtAnimator.Tint(bubbles[i], Pal.Toxic, 1f - p);
      }
    }
  }
}
