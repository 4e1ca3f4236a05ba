/*
 * Defines the Gravity buff card "Event Horizon". Its rare rarity and generated description come
 * from ElementBuffCard.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class EventHorizonCard : ElementBuffCard
    {
        protected override string Title => "Event Horizon";
        protected override Element Element => Elements.Element.Gravity;

        protected override GameObject GetCardArt() => CardArt.Template<EventHorizonArt>();

        protected override CardInfoStat[] GetStats()
        {
            // "+30%+" stands for the 30% base plus the per-card bonus that ElementRegistry.Power
            // adds.
            return new[] { Stat("Gravity radius", "+30%+"), Stat("Gravity duration", "+30%+"), Stat("Gravity strength", "+30%+") };
        }
    }
}
