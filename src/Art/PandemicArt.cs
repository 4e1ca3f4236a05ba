/*
 * Builds 18 spores in three waves of six directions, plus a glow and a core. Each 2.6-period cycle
 * pushes every wave outward, with later waves starting later and reaching farther. All spores fade
 * together near the end, while the glow widens and dims.
 */
using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>Spores erupt from the victim and ripple outward in rings, fading and shrinking.</summary>
  internal class PandemicArt : ElementArtBase
  {
    private readonly List<Image> spores = new List<Image>();
    private readonly Vector2[] dirs = new Vector2[18];
    private Image core, glow;

    protected override void Build()
    {
      glow = I(ArtSprites.SoftCircle, Pal.Toxic);
      for (int i = 0; i < dirs.Length; i++)
      {
        spores.Add(I(ArtSprites.SolidCircle, Pal.Toxic));
        // i / 6 is integer division, so each wave reuses the six spoke angles, turned by a further
        // 0.5 radians per wave.
        float a = i * Mathf.PI * 2f / 6f + (i / 6) * 0.5f; // six spokes, three waves
        dirs[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
      }
      core = I(ArtSprites.SolidCircle, Pal.ToxicDeep);
    }

    protected override void Animate(float dt)
    {
      float f = Cycle(2.6f, 0f);
      Place(glow, 0f, 0f, 1.2f + f * 0.8f, 1.2f + f * 0.8f);
      CardArtAnimator.Tint(glow, Pal.Toxic, 0.35f * (1f - f));
      Place(core, 0f, 0f, 0.3f + 0.05f * Mathf.Sin(T * 6f), 0.3f + 0.05f * Mathf.Sin(T * 6f));

      for (int i = 0; i < spores.Count; i++)
      {
        int wave = i / 6;
        // Wave 0 moves over 0..0.45 to radius 0.35. Wave 1 moves over 0.18..0.63 to radius 0.65,
        // and wave 2 over 0.36..0.81 to radius 0.95.
        float w = CardArtAnimator.Span(f, wave * 0.18f, wave * 0.18f + 0.45f);
        float r = w * (0.35f + wave * 0.3f);
        Place(spores[i], dirs[i].x * r, dirs[i].y * r, 0.12f - wave * 0.02f, 0.12f - wave * 0.02f);
        CardArtAnimator.Tint(spores[i], wave == 0 ? Pal.Toxic : Color.Lerp(Pal.Toxic, Pal.ToxicDeep, 0.4f),
                             w > 0f ? 1f - CardArtAnimator.Span(f, 0.85f, 1f) : 0f);
      }
    }
  }
}
