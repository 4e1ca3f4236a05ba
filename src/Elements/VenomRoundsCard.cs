/*
 * Defines the common Poison card "Venom Rounds", giving the title, element, rarity, art and stat
 * text for the stackable ElementCard base.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class VenomRoundsCard : ElementCard
    {
        protected override string Title => "Venom Rounds";
        /// <summary>
        /// Through ElementCard.GetTheme, Poison gives the PoisonGreen theme. ElementRegistry's
        /// Explicit table maps this title to Poison.
        /// </summary>
        protected override Element Element => Elements.Element.Poison;
        protected override string GetDescription() => "Each hit adds a venom stack (max 5). Damage grows with every stack, and at 5 stacks the venom bursts onto nearby enemies.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;

        protected override GameObject GetCardArt() => CardArt.Template<VenomRoundsArt>();

        protected override CardInfoStat[] GetStats()
        {
            // At the cap of 5 stacks, the first line works out to 10 dmg/s.
            return new[] { Stat("Venom", "2 dmg/s per stack (max 5)"), Stat("At 5 stacks", "Bursts onto nearby enemies") };
        }
    }
}
