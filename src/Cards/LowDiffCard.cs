/*
 * Defines the Low Diff card. Its gameplay link is the LowDiff moment, which the base class
 * registers when the card is added. All other members are card presentation.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class LowDiffCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.LowDiff;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<LowDiffArt>();
        }

        protected override string GetTitle()
        {
            return "Low Diff";
        }

        protected override string GetDescription()
        {
            // The 10-stack maximum and the 5% per point in GetStats are descriptive text and are
            // not checked here.
            return "Win a point without taking damage to gain damage for the rest of the game (max 10 stacks).";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.EvilPurple;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Damage per flawless point", "+5%")
            };
        }
    }
}
