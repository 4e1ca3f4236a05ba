/*
 * Defines the uncommon Lightning card titled "Overcharge". Its title equals
 * ElementRegistry.StunRounds, which both Gated and Explicit map to Lightning.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class StunRoundsCard : ElementCard
    {
        protected override string Title => "Overcharge";
        protected override Element Element => Elements.Element.Lightning;
        protected override string GetDescription() => "Every 5th hit on the same enemy discharges: a big zap and a 1 second stun.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override GameObject GetCardArt() => CardArt.Template<StunRoundsArt>();

        protected override CardInfoStat[] GetStats()
        {
            // "Needs" is marked non-positive because it states a Lightning requirement. The other
            // two lines describe the discharge and how it grows with stacks.
            return new[] { Stat("Every 5th hit", "20 dmg + 1s stun"), Stat("Stun per stack", "+25%"), Stat("Needs", "Lightning", false) };
        }
    }
}
