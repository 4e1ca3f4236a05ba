/*
 * Defines the common Fire card "Fire Rounds", giving the title, element, rarity, art and stat text
 * that the stackable ElementCard base needs.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class FireRoundsCard : ElementCard
    {
        protected override string Title => "Fire Rounds";
        /// <summary>
        /// Through ElementCard.GetTheme, Fire gives the DestructiveRed theme. ElementRegistry's
        /// Explicit table also lists this title under Fire.
        /// </summary>
        protected override Element Element => Elements.Element.Fire;
        protected override string GetDescription() => "Bullets set players on fire. Missed shots leave a patch of fire behind.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;

        protected override GameObject GetCardArt() => CardArt.Template<FireRoundsArt>();

        protected override CardInfoStat[] GetStats()
        {
            // The burn numbers are display strings and are not used in any calculation here.
            return new[] { Stat("Burn", "7 dmg/s for 3s"), Stat("Miss", "Fire patch") };
        }
    }
}
