/*
 * Draws an ice floor strip with a light gliding across it on a 2-period cycle. The body slides
 * back and forth on a 2.6-period cycle with trailing skid marks, and six spinning shards drift
 * down. The body's tilt and the side the skids fall on both flip with the slide direction.
 */
using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>Ice floor gleams, the block slides across it kicking up white streaks, snowflakes fall.</summary>
  internal class FrostRoundsArt : ElementArtBase
  {
    private Image ice, shine, body;
    private readonly List<Image> skids = new List<Image>();
    private readonly List<Image> flakes = new List<Image>();

    protected override void Build()
    {
      ice = I(null, Pal.IceDeep);
      shine = I(null, Color.white);
      for (int i = 0; i < 3; i++)
        skids.Add(I(null, Color.white));
      body = I(ArtSprites.SolidCircle, new Color(0.95f, 0.75f, 0.35f));
      for (int i = 0; i < 6; i++)
        flakes.Add(I(ArtSprites.Shard, Color.white));
    }

    protected override void Animate(float dt)
    {
      // floor
      Place(ice, 0f, -0.6f, 2f, 0.12f);
      CardArtAnimator.Tint(ice, Pal.IceDeep, 0.9f);
      float s = Cycle(2f, 0f); // a light gliding over the ice
      Place(shine, Mathf.Lerp(-1f, 1f, s), -0.57f, 0.30f, 0.03f);
      CardArtAnimator.Tint(shine, Color.white, 0.6f);

      // block slides left-to-right-to-left
      float u = Cycle(2.6f, 0f);
      // The first half of u maps to 0..1 and the second half back to 0, and SmoothStep eases the
      // turns. For example, u = 0.25 gives 0.5, so x = 0.
      float x = Mathf.Lerp(-0.7f, 0.7f, Mathf.SmoothStep(0f, 1f, u < 0.5f ? u * 2f : 2f - u * 2f));
      float tilt = (u < 0.5f ? 1f : -1f) * 18f;
      Place(body, x, -0.38f, 0.36f, 0.32f, tilt);
      for (int i = 0; i < skids.Count; i++)
      {
        // The skids trail behind the body, on its left while it moves right. They are spaced 0.12
        // apart, with alpha 0.6, 0.42 and 0.24.
        Place(skids[i], x - (u < 0.5f ? 1f : -1f) * (0.25f + i * 0.12f), -0.53f, 0.10f, 0.02f);
        CardArtAnimator.Tint(skids[i], Color.white, 0.6f - i * 0.18f);
      }

      for (int i = 0; i < flakes.Count; i++)
      {
        // Repeat over 1.6 takes each flake from y 1 down to -0.6, then back to the top. The i *
        // 0.17 offset staggers the flakes.
        float fy = 1f - Mathf.Repeat(T * 0.25f + i * 0.17f, 1.6f);
        Place(flakes[i], -0.8f + i * 0.32f + Mathf.Sin(T + i) * 0.05f, fy, 0.06f, 0.06f, T * 60f + i * 30f);
        CardArtAnimator.Tint(flakes[i], Color.white, 0.7f);
      }
    }
  }
}
