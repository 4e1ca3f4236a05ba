/*
 * Defines the common Ice card "Frost Rounds", supplying the title, element, rarity, art and one
 * stat line for the stackable ElementCard base.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class FrostRoundsCard : ElementCard
    {
        protected override string Title => "Frost Rounds";
        /// <summary>
        /// Through ElementCard.GetTheme, Ice gives the ColdBlue theme. ElementRegistry's Explicit
        /// table maps this title to Ice.
        /// </summary>
        protected override Element Element => Elements.Element.Ice;
        protected override string GetDescription() => "Hits make the ground slippery for the target: they slide and struggle to stop.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;

        protected override GameObject GetCardArt() => CardArt.Template<FrostRoundsArt>();

        protected override CardInfoStat[] GetStats()
        {
            // For example, two copies read as 3.5s of slipperiness.
            return new[] { Stat("Slippery", "2.5s (+1s per stack)") };
        }
    }
}
