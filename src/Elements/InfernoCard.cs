/*
 * Defines the Fire buff card "Inferno". ElementRegistry.BuffCard names it as Fire's buff card, so
 * Power scales Fire effects by its copies.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class InfernoCard : ElementBuffCard
    {
        protected override string Title => "Inferno";
        protected override Element Element => Elements.Element.Fire;

        protected override GameObject GetCardArt() => CardArt.Template<InfernoArt>();

        protected override CardInfoStat[] GetStats()
        {
            return new[] { Stat("Burn damage & time", "+30%+"), Stat("Fire patch size", "+30%+") };
        }
    }
}
