/*
 * Defines the uncommon Poison card "Corrosion", supplying the title, element, rarity, art and two
 * stat lines that the stackable ElementCard base turns into a card.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class CorrosionCard : ElementCard
    {
        protected override string Title => "Corrosion";
        /// <summary>
        /// Through ElementCard.GetTheme, the Poison element gives this card the PoisonGreen theme,
        /// and Explicit in ElementRegistry maps the same title to Poison.
        /// </summary>
        protected override Element Element => Elements.Element.Poison;
        protected override string GetDescription() => "Hits corrode the target: slower reload and slower shield recharge for 4 seconds.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override GameObject GetCardArt() => CardArt.Template<CorrosionArt>();

        protected override CardInfoStat[] GetStats()
        {
            return new[] { Stat("Enemy reload time", "+50%"), Stat("Enemy block cooldown", "+50%") };
        }
    }
}
