/*
 * Checks that every registered card's illustration builds its Graphic parts when instantiated
 * under a Canvas and then animates. The constructor starts each test from a fresh match. Pose
 * reduces a part to one string, and comparing snapshots taken one second apart shows whether
 * anything moved. A second test samples the Unmake illustration partway through its cycle.
 */
using System.Linq;
using UnboundLib.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace EpicGamerMoments.Tests
{
    /// <summary>Every card's illustration builds under a canvas, and only there, and animates.</summary>
    [Collection("Plugin")]
    public class ArtTests
    {
        public ArtTests()
        {
            Host.NewMatch();
        }

        /// <summary>
        /// The snapshot covers local position, rotation z to four places, scale, colour and, for an
        /// Image only, fill amount, so a change in any one of these counts as movement.
        /// </summary>
        private static string Pose(Graphic g) =>
            $"{g.transform.localPosition} {g.transform.localRotation.z:0.0000} {g.transform.localScale} {g.color} {(g as Image)?.fillAmount}";

        [Fact]
        public void EveryIllustrationBuildsUnderACanvasAndMoves()
        {
            CardInfo[] cards = CardManager.cards.Values.Select(c => c.cardInfo).ToArray();
            // This pins the size of the registered card set, so adding or removing a card means
            // changing 55.
            Assert.Equal(55, cards.Length);
            foreach (CardInfo card in cards)
            {
                Assert.NotNull(card.cardArt);
                var canvas = new GameObject("CardCanvas", typeof(Canvas));
                ((RectTransform)canvas.transform).sizeDelta = new Vector2(300f, 420f);
                GameObject art = Object.Instantiate(card.cardArt, canvas.transform);
                // The frame gives the illustration's startup code time to build its parts before
                // they are gathered.
                Host.Run(Host.Frame);
                Graphic[] parts = art.GetComponentsInChildren<Graphic>(true);
                Assert.True(parts.Length > 0, card.cardName + " built no parts");
                // The prefab itself must stay childless, so parts exist only on the instance built
                // under the canvas.
                Assert.Equal(0, card.cardArt.transform.childCount);
                string[] before = parts.Select(Pose).ToArray();
                Host.Run(1f);
                // The index i pairs each part with its own earlier snapshot, which relies on the
                // parts array keeping its order.
                Assert.True(parts.Where((g, i) => Pose(g) != before[i]).Any(), card.cardName + " did not move");
                Object.Destroy(canvas);
            }
            Host.Run(Host.Frame);
            Host.NoErrors();
        }

        [Fact]
        public void UnmakesBlockIsWholeAsItFadesBackIn()
        {
            var canvas = new GameObject("CardCanvas", typeof(Canvas));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(300f, 420f);
            GameObject art = Object.Instantiate(CardManager.Find("Unmake").cardArt, canvas.transform);
            // 2.5 s into the 2.6 s cycle: the block's fade back in is half done.
            Host.Run(2.5f);
            // Index 2 depends on the child Image order, and the expected size is 0.9 × 150 by 0.4
            // × 150, which is 135 by 60.
            Image block = art.GetComponentsInChildren<Image>(true)[2];
            Assert.Equal(new Vector2(0.9f, 0.4f) * 150f, block.rectTransform.sizeDelta);
            Assert.InRange(block.color.a, 0.3f, 0.7f);
        }
    }
}
