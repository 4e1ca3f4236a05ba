/*
 * Defines the Poison buff card "Pandemic". ElementRegistry.BuffCard lists it for Poison, so Of
 * excludes it from the Poison count.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class PandemicCard : ElementBuffCard
    {
        protected override string Title => "Pandemic";
        protected override Element Element => Elements.Element.Poison;

        protected override GameObject GetCardArt() => CardArt.Template<PandemicArt>();

        protected override CardInfoStat[] GetStats()
        {
            return new[] { Stat("Poison damage & time", "+30%+"), Stat("Corrosion", "+30%+") };
        }
    }
}
