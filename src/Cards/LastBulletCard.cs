/*
 * Defines the Last Bullet card. It hands the LastBullet moment to the MomentCard base, which
 * registers it with the player's tracker. The remaining overrides choose how the card looks and
 * reads.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class LastBulletCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.LastBullet;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<LastBulletArt>();
        }

        protected override string GetTitle()
        {
            return "Last Bullet";
        }

        protected override string GetDescription()
        {
            return "Your last bullet hits harder. Killing with it reloads instantly.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.FirepowerYellow;
        }

        protected override CardInfoStat[] GetStats()
        {
            // A single stat row. Stat marks it positive by default, so the amount shows as a buff.
            return new CardInfoStat[]
            {
                Stat("Last bullet damage", "+75%")
            };
        }
    }
}
