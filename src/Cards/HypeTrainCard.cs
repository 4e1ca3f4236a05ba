/*
 * Defines the Hype Train card. Picking it makes the base class add the HypeTrain moment to the
 * player's tracker. The overrides here only fill in the card's art, text, Common rarity, brown
 * theme and stats.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class HypeTrainCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.HypeTrain;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<HypeTrainArt>();
        }

        protected override string GetTitle()
        {
            return "Hype Train";
        }

        protected override string GetDescription()
        {
            // The limit of 5 stacks is stated only in this text. Nothing in this class enforces
            // it.
            return "Each kill this point makes you faster. Stacks up to 5 times.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.NatureBrown;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Move speed per kill", "+10%"),
                Stat("Attack speed per kill", "+10%")
            };
        }
    }
}
