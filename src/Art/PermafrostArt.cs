/*
 * Draws a dim glow, a breathing halo ring and a six-armed flake that turns 15 degrees per unit of
 * T. Each arm carries two shards at its tip. twigs holds two per arm, at indices a * 2 and a * 2 +
 * 1.
 */
using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>A halo ring freezes over with a shimmering snowflake that slowly turns.</summary>
  internal class PermafrostArt : ElementArtBase
  {
    private readonly List<Image> arms = new List<Image>();
    private readonly List<Image> twigs = new List<Image>();
    private Image glow, ring;

    protected override void Build()
    {
      glow = I(ArtSprites.SoftCircle, Pal.Ice);
      ring = I(ArtSprites.Ring, Pal.Ice);
      // a full six-armed flake always turning
      for (int a = 0; a < 6; a++)
      {
        arms.Add(I(null, Color.white));
        twigs.Add(I(ArtSprites.Shard, Pal.Ice));
        twigs.Add(I(ArtSprites.Shard, Pal.Ice));
      }
    }

    protected override void Animate(float dt)
    {
      Place(glow, 0f, 0f, 1.8f, 1.8f);
      CardArtAnimator.Tint(glow, Pal.IceDeep, 0.35f);
      float breathe = 1f + 0.05f * Mathf.Sin(T * 2f);
      Place(ring, 0f, 0f, 1.5f * breathe, 1.5f * breathe);
      CardArtAnimator.Tint(ring, Pal.Ice, 0.6f);

      float a0 = T * 15f; // continuously turning, degrees
      for (int a = 0; a < 6; a++)
      {
        float ang = a0 + a * 60f, r = ang * Mathf.Deg2Rad;
        var dir = new Vector2(Mathf.Cos(r), Mathf.Sin(r));
        // The arm is centred 0.30 out along dir. At rest its length is 0.6, so it spans from the
        // centre to 0.6.
        Place(arms[a], dir.x * 0.30f, dir.y * 0.30f, 0.6f * breathe, 0.05f, ang);
        Vector2 tip = dir * 0.38f;
        Place(twigs[a * 2], tip.x, tip.y, 0.06f, 0.20f, ang + 45f);
        // ang - 45 + 180 equals ang + 135, so the two shards are 90 degrees apart and form a V at
        // the tip, which sits 0.38 out.
        Place(twigs[a * 2 + 1], tip.x, tip.y, 0.06f, 0.20f, ang - 45f + 180f);
      }
    }
  }
}
