/*
 * Defines the Clutch card. Its only gameplay hook is the Moment value, which the MomentCard base
 * registers with the player's MomentsTracker when the card is added. Every other member only
 * supplies what the card shows.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class ClutchCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.Clutch;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<ClutchArt>();
        }

        protected override string GetTitle()
        {
            return "Clutch";
        }

        protected override string GetDescription()
        {
            return "Get a kill while below 25% HP to fully heal and shoot faster for 4s.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }

        protected override CardInfoStat[] GetStats()
        {
            // These strings are display text built by Stat. Editing the numbers changes only what
            // the card says, not how the card behaves.
            return new CardInfoStat[]
            {
                Stat("HP on clutch kill", "Full"),
                Stat("Attack speed", "+50%")
            };
        }
    }
}
