/*
 * Plays a 2.4-period sequence. Before phase 0.35 the body swells with a flame on it. It then
 * vanishes while a ring and a flash expand and fade over 0.35 to 0.65. The two neighbours heat up
 * from 0.5 and cool over 0.92 to 1. flames[0] belongs to the body, and flames[1] and [2] to the
 * neighbours.
 */
using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>The victim flares and pops, a ring expands, and fire leaps to its neighbours.</summary>
  internal class CombustionArt : ElementArtBase
  {
    private Image body, ring, flash;
    private readonly List<Image> neighbours = new List<Image>();
    private readonly List<Flame> flames = new List<Flame>();

    protected override void Build()
    {
      flash = I(ArtSprites.SoftCircle, Pal.FireHot);
      ring = I(ArtSprites.Ring, Pal.Fire);
      for (int i = 0; i < 2; i++)
        neighbours.Add(I(ArtSprites.SolidCircle, new Color(0.85f, 0.75f, 0.6f)));
      body = I(ArtSprites.SolidCircle, new Color(0.7f, 0.3f, 0.15f));
      for (int i = 0; i < 3; i++)
        flames.Add(NewFlame());
    }

    protected override void Animate(float dt)
    {
      float f = Cycle(2.4f, 0f);
      // For example, f = 0.2 scales the body to about 1.12 plus jitter. From 0.35 the scale is 0,
      // which hides it.
      float pop = f < 0.35f ? 1f + f * 0.6f + 0.05f * Mathf.Sin(T * 30f) : 0f; // folds away at the hit
      Place(body, 0f, -0.05f, 0.34f * pop, 0.34f * pop);
      CardArtAnimator.Tint(body, new Color(0.7f, 0.3f, 0.15f), f < 0.35f ? 1f : 0f);
      flames[0].Set(P, 0f, -0.15f, 0.45f, T, f < 0.35f ? 1f : 0f);

      float e = CardArtAnimator.Span(f, 0.35f, 0.65f);
      // The ring grows from 0.3 by 1.6 times e and fades as 1 - e, so it is fully transparent when
      // the expansion ends.
      Place(ring, 0f, -0.05f, 0.3f + e * 1.6f, 0.3f + e * 1.6f);
      CardArtAnimator.Tint(ring, Pal.Fire, f >= 0.35f ? 1f - e : 0f);
      Place(flash, 0f, -0.05f, 0.6f + e, 0.6f + e);
      CardArtAnimator.Tint(flash, Pal.FireHot, f >= 0.35f ? (1f - e) * 0.8f : 0f);

      for (int i = 0; i < 2; i++)
      {
        float x = i == 0 ? -0.62f : 0.62f;
        Place(neighbours[i], x, -0.15f, 0.26f, 0.26f);
        // The first Span ramps the heat up over 0.5 to 0.6 and the second brings it back down over
        // 0.92 to 1. The same value tints the neighbour toward the burnt colour and drives its
        // flame.
        float light = CardArtAnimator.Span(f, 0.50f, 0.60f) * (1f - CardArtAnimator.Span(f, 0.92f, 1f));
        CardArtAnimator.Tint(neighbours[i], Color.Lerp(new Color(0.85f, 0.75f, 0.6f), new Color(0.75f, 0.35f, 0.2f), light), 1f);
        // Adding i * 3 to the time keeps the two neighbour flames from flickering in step.
        flames[i + 1].Set(P, x, -0.25f, 0.35f, T + i * 3f, light);
      }
    }
  }
}
