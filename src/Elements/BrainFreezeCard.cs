/*
 * Defines the uncommon Ice card "Brain Freeze", supplying the title, element, rarity, art and text
 * that ElementCard needs to build a stackable card.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class BrainFreezeCard : ElementCard
    {
        protected override string Title => "Brain Freeze";
        /// <summary>
        /// Through ElementCard.GetTheme, the Ice element gives this card the ColdBlue theme.
        /// </summary>
        protected override Element Element => Elements.Element.Ice;
        protected override string GetDescription() => "Hits freeze the target's brain: their inputs arrive late for 2 seconds.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override GameObject GetCardArt() => CardArt.Template<BrainFreezeArt>();

        protected override CardInfoStat[] GetStats()
        {
            // This single stat line states the per-stack growth, for example 0.3s with two copies.
            return new[] { Stat("Input delay", "0.2s (+0.1s per stack)") };
        }
    }
}
