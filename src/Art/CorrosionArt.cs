using System.Collections.Generic;
using TordeMex.Cards;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
  /// <summary>A block armour ring dissolves away, toxic drips fall, a bar creeps up.</summary>
  internal class CorrosionArt : ElementArtBase
  {
    private readonly List<Image> drips = new List<Image>();
    private Image shield, shieldBack, body, barBack, bar;

    protected override void Build()
    {
      shieldBack = I(ArtSprites.Ring, new Color(1f, 1f, 1f, 0.15f));
      shield = I(ArtSprites.Ring, new Color(0.50f, 0.80f, 1f));
      shield.type = Image.Type.Filled;
      shield.fillMethod = Image.FillMethod.Radial360;
      shield.fillOrigin = (int) Image.Origin360.Top;
      body = I(ArtSprites.SolidCircle, new Color(0.95f, 0.75f, 0.35f));
      for (int i = 0; i < 5; i++)
        drips.Add(I(ArtSprites.SolidCircle, Pal.Toxic));
      barBack = I(null, new Color(1f, 1f, 1f, 0.15f));
      bar = I(null, Pal.Toxic);
    }

    protected override void Animate(float dt)
    {
      float p = Cycle(3f, 0f);
      Place(shieldBack, 0f, 0.1f, 1.15f, 1.15f);
      Place(shield, 0f, 0.1f, 1.15f, 1.15f);
      // Over one cycle the fill drops from 1 to 0.15.
      shield.fillAmount = 1f - p * 0.85f; // never fully gone
      CardArtAnimator.Tint(shield, Color.Lerp(new Color(0.5f, 0.8f, 1f), Pal.Toxic, p), 0.9f);
      Place(body, 0f, 0.1f, 0.42f, 0.42f);

      for (int i = 0; i < drips.Count; i++)
      {
        // drips appear only where the shield has eaten away
        float gone = 1f - p * 0.85f;
        // 90° is the ring's top, and 90 - gone*360 follows the fill's end. Drips step 12° apart
        // on past it, clockwise into the gap, at radius 0.57, about half the 1.15 ring.
        float a = (90f - gone * 360f - i * 12f) * Mathf.Deg2Rad;
        float fall = Cycle(0.9f, i / 5f);
        Place(drips[i], Mathf.Cos(a) * 0.57f, 0.1f + Mathf.Sin(a) * 0.57f - fall * 0.3f, 0.06f, 0.08f);
        CardArtAnimator.Tint(drips[i], Pal.Toxic, 1f - fall);
      }

      Place(barBack, 0f, -0.75f, 1.2f, 0.07f);
      // Runs on its own clock, separate from p, and fills once every 4 units of T.
      float barFill = Mathf.Repeat(T * 0.25f, 1f);
      // Width 1.2*barFill centred at -0.6+0.6*barFill keeps the bar's left end fixed at -0.6.
      Place(bar, -0.6f + 0.6f * barFill, -0.75f, 1.2f * barFill, 0.07f);
    }
  }
}
