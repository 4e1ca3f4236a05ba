/*
 * Runs a 1.3-period storm cycle. While f is below 0.16, the five puffs lighten, the backdrop flash
 * brightens, and the eight-segment bolt and its ground glow show. Otherwise the bolt and glow are
 * hidden. boltX is the only state kept from frame to frame.
 */
using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>Storm cloud puffs flicker, a jagged bolt strikes down and the sky pulses yellow.</summary>
  internal class ThunderstormArt : ElementArtBase
  {
    private readonly List<Image> puffs = new List<Image>();
    private readonly List<Image> bolt = new List<Image>();
    private Image flash, strike;
    private float boltX;

    protected override void Build()
    {
      flash = I(ArtSprites.SoftCircle, Pal.Bolt);
      for (int i = 0; i < SEG; i++) bolt.Add(I(null, Pal.BoltHot));
      strike = I(ArtSprites.SoftCircle, Color.white);
      for (int i = 0; i < 5; i++)
        puffs.Add(I(ArtSprites.SolidCircle, new Color(0.20f, 0.22f, 0.32f)));
    }

    private const int SEG = 8;

    protected override void Animate(float dt)
    {
      float f = Cycle(1.3f, 0f);
      // The column is re-rolled only in frames where f < 0.02, so the bolt usually moves to a new
      // x at the start of each cycle.
      if (f < 0.02f) boltX = Random.Range(-0.5f, 0.5f);
      bool up = f < 0.16f;

      for (int i = 0; i < puffs.Count; i++)
      {
        float x = -0.6f + i * 0.30f;
        // Odd-indexed puffs are 0.15 larger and sit 0.08 higher, which gives the cloud a lumpy
        // outline.
        float size = 0.45f + (i % 2) * 0.15f;
        Place(puffs[i], x, 0.55f + (i % 2) * 0.08f + Mathf.Sin(T + i) * 0.02f, size, size * 0.8f);
        CardArtAnimator.Tint(puffs[i], up ? new Color(0.45f, 0.50f, 0.70f) : new Color(0.20f, 0.22f, 0.32f), 1f);
      }
      Place(flash, 0f, 0.2f, 2f, 2f);
      CardArtAnimator.Tint(flash, Pal.Bolt, up ? 0.5f : 0.08f);

      // zigzag bolt from the cloud to the ground
      var prev = new Vector2(boltX, 0.45f);
      for (int i = 0; i < SEG; i++)
      {
        // The points descend 0.15 per segment, so after 8 segments y = 0.45 - 1.2 = -0.75, the
        // strike's height. The last point is not jittered, so it lands on boltX.
        Vector2 p = new Vector2(boltX + (i < SEG - 1 ? (Random.value - 0.5f) * 0.25f : 0f),
                                0.45f - (i + 1) * 0.15f);
        Vector2 mid = (prev + p) / 2f, d = p - prev;
        // As in a chain, each segment sits at the midpoint of prev and p, rotated to d's angle, so
        // the pieces join end to end.
        Place(bolt[i], mid.x, mid.y, d.magnitude, 0.04f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
        CardArtAnimator.Tint(bolt[i], Pal.BoltHot, up ? 1f : 0f);
        prev = p;
      }
      Place(strike, boltX, -0.75f, 0.6f, 0.3f);
      CardArtAnimator.Tint(strike, Color.white, up ? 0.9f : 0f);
    }
  }
}
