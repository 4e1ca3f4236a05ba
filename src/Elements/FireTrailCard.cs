/*
 * Defines the uncommon Fire card "Fire Trail", whose name ElementRegistry.Gated lists under Fire.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class FireTrailCard : ElementCard
    {
        protected override string Title => "Fire Trail";
        protected override Element Element => Elements.Element.Fire;
        protected override string GetDescription() => "Enemies you set on fire leave a burning trail that ignites anyone else who touches it.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override GameObject GetCardArt() => CardArt.Template<FireTrailArt>();

        protected override CardInfoStat[] GetStats()
        {
            // The trail stat grows by 3s per stack. The "Needs" line passes positive = false, so
            // it shows as a Fire requirement rather than a bonus.
            return new[] { Stat("Trail", "3s per stack"), Stat("Needs", "Fire", false) };
        }
    }
}
