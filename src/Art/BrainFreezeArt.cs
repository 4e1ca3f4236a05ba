using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>Block wanders in slow arcs leaving frost ghosts that fade and an ice aura settles.</summary>
  internal class BrainFreezeArt : ElementArtBase
  {
    // the path is a function of time so ghosts placed at earlier times trail behind the block
    private Vector2 PathAt(float t) => new Vector2(Mathf.Sin(t * 1.7f) * 0.55f, Mathf.Sin(t * 2.3f) * 0.25f);

    private readonly List<Image> ghosts = new List<Image>();
    private readonly List<Image> crystals = new List<Image>();
    private Image head, frost;

    protected override void Build()
    {
      for (int i = 0; i < 3; i++)
        ghosts.Add(I(ArtSprites.SolidCircle, Pal.Ice));
      frost = I(ArtSprites.SoftCircle, Pal.Ice);
      head = I(ArtSprites.SolidCircle, new Color(0.75f, 0.90f, 1f));
      for (int i = 0; i < 5; i++)
        crystals.Add(I(ArtSprites.Shard, Color.white));
    }

    protected override void Animate(float dt)
    {
      for (int i = 0; i < ghosts.Count; i++)
      {
        // Ghost i samples the path 0.75, 0.5 and 0.25 behind T, so i = 0 is the oldest point.
        var p = PathAt(T - (ghosts.Count - i) * 0.25f);
        Place(ghosts[i], p.x, p.y, 0.45f, 0.45f);
        // The oldest ghost is faintest: 0.15, 0.27, 0.39.
        CardArtAnimator.Tint(ghosts[i], Pal.Ice, 0.15f + i * 0.12f);
      }
      Vector2 cur = PathAt(T);
      Place(frost, cur.x, cur.y, 0.95f, 0.95f);
      CardArtAnimator.Tint(frost, Pal.Ice, 0.45f);
      Place(head, cur.x, cur.y, 0.45f, 0.45f);
      for (int i = 0; i < crystals.Count; i++)
      {
        // Five crystals fan out at -44, -22, 0, 22 and 44 degrees from straight up, at radius
        // 0.25. Rotating by -a points each one outward.
        float a = (i - 2) * 22f, r = a * Mathf.Deg2Rad;
        Place(crystals[i], cur.x + Mathf.Sin(r) * 0.25f, cur.y + Mathf.Cos(r) * 0.25f, 0.06f, 0.16f, -a);
      }
    }
  }
}
