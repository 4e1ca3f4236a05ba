/*
 * Wobbles the body by up to 8 degrees and keeps a dim flash that jumps brighter for the first
 * tenth of each 1.8-period cycle. Four spinning shards orbit overhead.
 */
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>A wobbling golden block, a pulsing stun flash, stars orbiting overhead.</summary>
  internal class StunRoundsArt : ElementArtBase
  {
    private Image body, flash;
    private readonly System.Collections.Generic.List<Image> stars = new System.Collections.Generic.List<Image>();

    protected override void Build()
    {
      flash = I(ArtSprites.SoftCircle, Pal.Bolt);
      body = I(ArtSprites.SolidCircle, new Color(0.95f, 0.75f, 0.35f));
      for (int i = 0; i < 4; i++)
        stars.Add(I(ArtSprites.Shard, Color.white));
    }

    protected override void Animate(float dt)
    {
      float wob = Mathf.Sin(T * 6f) * 8f;
      Place(body, 0f, -0.2f, 0.62f, 0.62f, wob);

      float f = Cycle(1.8f, 0f);
      // The flash alpha is 0.8 while f < 0.1 and 0.2 otherwise.
      float flashIn = f < 0.1f ? 1f : 0f;
      Place(flash, 0f, -0.2f, 1.4f, 1.4f);
      CardArtAnimator.Tint(flash, Pal.Bolt, 0.2f + 0.6f * flashIn);

      for (int i = 0; i < stars.Count; i++)
      {
        // The stars sit a quarter turn apart. bob is sin(a), so a star is highest and brightest at
        // the same moment, with alpha ranging from 0.2 to 1.
        float a = T * 3f + i * Mathf.PI / 2f;
        float bob = Mathf.Sin(a);
        Place(stars[i], Mathf.Cos(a) * 0.4f, 0.3f + bob * 0.08f, 0.10f, 0.18f, T * 200f);
        CardArtAnimator.Tint(stars[i],
                             i % 2 == 0 ? Color.white : new Color(1f, 0.9f, 0.4f),
                             0.6f + 0.4f * bob);
      }
    }
  }
}
