/*
 * Defines the common Lightning card "Arc Rounds" by filling in the title, element, rarity, art
 * template, description and stat lines that ElementCard asks for.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class ArcRoundsCard : ElementCard
    {
        protected override string Title => "Arc Rounds";
        /// <summary>
        /// Through ElementCard.GetTheme, the Lightning element gives this card the TechWhite theme.
        /// </summary>
        protected override Element Element => Elements.Element.Lightning;
        protected override string GetDescription() => "Hits arc lightning to other enemies close to the target.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;

        protected override GameObject GetCardArt() => CardArt.Template<ArcRoundsArt>();

        protected override CardInfoStat[] GetStats()
        {
            // Both stat lines are display text only, and nothing in this class reads the 35% or
            // the per-stack count.
            return new[] { Stat("Arc damage", "35% of hit"), Stat("Arcs", "+1 per stack") };
        }
    }
}
