/*
 * Defines the Comeback Kid card. The MomentCard base does the work by registering the ComebackKid
 * moment with the player's tracker. The overrides here set the art, wording, rarity, colour and
 * stat lines shown on the card.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class ComebackKidCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.ComebackKid;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<ComebackKidArt>();
        }

        protected override string GetTitle()
        {
            return "Comeback Kid";
        }

        protected override string GetDescription()
        {
            // The cap of 3 and the per-loss figures in GetStats are wording only, so keep them in
            // step with whatever reads this moment.
            return "Each point you lose in a row makes you stronger until you win one (up to 3).";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Common;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.ColdBlue;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Damage per loss", "+15%"),
                Stat("Move speed per loss", "+10%")
            };
        }
    }
}
