/*
 * Defines the Lightning buff card "Thunderstorm". ElementRegistry.BuffCard lists it, so Of returns
 * null for it.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class ThunderstormCard : ElementBuffCard
    {
        protected override string Title => "Thunderstorm";
        protected override Element Element => Elements.Element.Lightning;

        protected override GameObject GetCardArt() => CardArt.Template<ThunderstormArt>();

        protected override CardInfoStat[] GetStats()
        {
            return new[] { Stat("Arc range & damage", "+30%+"), Stat("Stun time", "+30%+") };
        }
    }
}
