/*
 * Draws three node dots and two jagged bolts between them, rebuilt every frame in Animate from a
 * repeating phase t of Cycle(1.6f, 0f). Build creates every image once, and segs is indexed b *
 * SEG + s, so each bolt owns its own run of SEG segments. The nodes light one after another as t
 * passes 0.2 and 0.4. Each bolt shows once the node it runs to is lit, and everything goes dark
 * from t 0.8.
 */
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>Two chain-lightning bolts stagger-flash their way along three nodes.</summary>
  internal class ArcRoundsArt : ElementArtBase
  {
    private static readonly Vector2[] Nodes =
    {
        new Vector2(-0.7f, 0.1f), new Vector2(0f, 0.45f), new Vector2(0.7f, -0.2f)
    };
    private readonly System.Collections.Generic.List<Image> nodes = new System.Collections.Generic.List<Image>();
    private readonly System.Collections.Generic.List<Image> nodeGlow = new System.Collections.Generic.List<Image>();
    private readonly System.Collections.Generic.List<Image> segs = new System.Collections.Generic.List<Image>();

    protected override void Build()
    {
      // SEG is a const, so it can be used here even though it is declared below; this builds 2 * 6
      // = 12 segment images.
      for (int s = 0; s < 2 * SEG; s++)
        segs.Add(I(null, Pal.BoltHot));
      for (int n = 0; n < 3; n++)
      {
        nodeGlow.Add(I(ArtSprites.SoftCircle, Pal.Bolt));
        nodes.Add(I(ArtSprites.SolidCircle, new Color(0.85f, 0.40f, 0.40f)));
      }
    }

    private const int SEG = 6;

    protected override void Animate(float dt)
    {
      float t = Cycle(1.6f, 0f);
      // For example, t = 0.3 gives lit = 1, so nodes 0 and 1 glow and bolt 0 shows.
      int lit = t < 0.2f ? 0 : t < 0.4f ? 1 : 2;

      for (int n = 0; n < 3; n++)
      {
        Place(nodes[n], Nodes[n].x, Nodes[n].y, 0.26f, 0.26f);
        bool on = n <= lit && t < 0.8f;
        Place(nodeGlow[n], Nodes[n].x, Nodes[n].y, 0.7f, 0.7f);
        CardArtAnimator.Tint(nodeGlow[n], Pal.Bolt, on ? 0.6f + 0.3f * Mathf.Sin(T * 40f) : 0f);
      }

      // bolts lerp from each node into the next, jittered mid-path
      for (int b = 0; b < 2; b++)
      {
        bool vis = lit > b && t < 0.8f;
        Vector2 a0 = Nodes[b], b1 = Nodes[b + 1];
        // The unit vector is perpendicular to the bolt, so the random jitter pushes points
        // sideways off the straight path.
        Vector2 jitDir = new Vector2(-(b1 - a0).y, (b1 - a0).x).normalized;
        Vector2 prev = a0;
        for (int s = 0; s < SEG; s++)
        {
          float f = (s + 1f) / SEG;
          Vector2 p = Vector2.Lerp(a0, b1, f) +
                      (s < SEG - 1 ? jitDir * (Random.value - 0.5f) * 0.16f : Vector2.zero);
          Vector2 mid = (prev + p) / 2f, d = p - prev;
          var seg = segs[b * SEG + s];
          // Each segment sits at the midpoint of prev and p, with length |d| and rotated to d's
          // angle, so the segments join end to end.
          Place(seg, mid.x, mid.y, d.magnitude, 0.035f,
                Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
          CardArtAnimator.Tint(seg, Pal.BoltHot, vis ? 1f : 0f);
          prev = p;
        }
      }
    }
  }
}
