using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>An orbiting disk, a dark void with a hot rim, and slow light bending around it.</summary>
  internal class EventHorizonArt : ElementArtBase
  {
    private readonly List<Image> motes = new List<Image>();
    private Image halo, diskBack, diskFront, hole, lens;

    protected override void Build()
    {
      halo = I(ArtSprites.SoftCircle, Pal.Grav);
      diskBack = I(ArtSprites.Ring, new Color(1f, 0.7f, 0.4f));
      hole = I(ArtSprites.SolidCircle, Color.black);
      lens = I(ArtSprites.Ring, new Color(1f, 0.85f, 0.6f));
      for (int i = 0; i < 10; i++)
        motes.Add(I(ArtSprites.SolidCircle, new Color(1f, 0.8f, 0.5f)));
      diskFront = I(ArtSprites.Ring, new Color(1f, 0.7f, 0.4f));
      diskFront.type = Image.Type.Filled;
      diskFront.fillMethod = Image.FillMethod.Radial360;
      diskFront.fillOrigin = (int) Image.Origin360.Right;
      // Origin Right at half fill, clockwise, keeps only the lower half, which crosses in front of
      // the hole.
      diskFront.fillAmount = 0.5f; // half the ring, drawn over the hole
    }

    protected override void Animate(float dt)
    {
      float breathe = 1f + 0.05f * Mathf.Sin(T * 3f);
      Place(halo, 0f, 0f, 1.9f * breathe, 1.9f * breathe);
      CardArtAnimator.Tint(halo, Pal.Grav, 0.5f);

      // draw order: the full disk sits under the hole; the half ring created after the hole
      // and lens crosses on top of them
      Place(diskBack, 0f, 0f, 1.5f, 0.45f, -12f);
      CardArtAnimator.Tint(diskBack, new Color(1f, 0.7f, 0.4f), 0.55f);
      Place(hole, 0f, 0f, 0.5f, 0.5f);
      Place(lens, 0f, 0f, 0.62f * breathe, 0.62f * breathe);
      CardArtAnimator.Tint(lens, new Color(1f, 0.85f, 0.6f), 0.8f);
      for (int i = 0; i < motes.Count; i++)
      {
        // Each mote has its own speed (2 + 0.15i) and phase (0.63i), so they never line up.
        float a = T * (2f + i * 0.15f) + i * 0.63f; // spinning, desynced, ellipse squashed y
        float rr = 0.5f + (i % 3) * 0.12f;
        // Orbit radius is 0.5, 0.62 or 0.74, with y squashed to 30% to match the flattened disk.
        float mx = Mathf.Cos(a) * rr, my = Mathf.Sin(a) * rr * 0.3f;
        // The same -12° tilt the disk is placed with.
        const float tilt = -12f * Mathf.Deg2Rad;
        Place(motes[i], mx * Mathf.Cos(tilt) - my * Mathf.Sin(tilt), mx * Mathf.Sin(tilt) + my * Mathf.Cos(tilt),
              0.05f, 0.05f);
        // motes on the upper arc go behind the hole, the rest in front of it
        motes[i].transform.SetSiblingIndex(
            Mathf.Sin(a) > 0f ? 2 : motes[i].transform.parent.childCount - 2);
      }
      // Same size and tilt as diskBack, so the front half lines up with the back ring.
      Place(diskFront, 0f, 0f, 1.5f, 0.45f, -12f);
      CardArtAnimator.Tint(diskFront, new Color(1f, 0.75f, 0.45f), 0.9f);
    }
  }
}
