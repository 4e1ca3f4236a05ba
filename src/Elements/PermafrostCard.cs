/*
 * Defines the Ice buff card "Permafrost". ElementBuffCard supplies its Rare rarity and the
 * description, which reads "All your Ice cards".
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class PermafrostCard : ElementBuffCard
    {
        protected override string Title => "Permafrost";
        protected override Element Element => Elements.Element.Ice;

        protected override GameObject GetCardArt() => CardArt.Template<PermafrostArt>();

        protected override CardInfoStat[] GetStats()
        {
            return new[] { Stat("Slip & delay time", "+30%+"), Stat("Slipperiness", "+30%+") };
        }
    }
}
