/*
 * Defines the Gravity Well card. It gives the base class the GravityWell moment to register on
 * pickup. Everything else is presentation: art template, title, description, rarity, theme and
 * stat lines.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class GravityWellCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.GravityWell;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<GravityWellArt>();
        }

        protected override string GetTitle()
        {
            return "Gravity Well";
        }

        protected override string GetDescription()
        {
            return "Blocking slams gravity down under your cursor. Enemies caught are pinned: pushed down, no jumping, slowed. Caught mid-air? They take damage on landing.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.EvilPurple;
        }

        protected override CardInfoStat[] GetStats()
        {
            // The three stat rows appear on the card in this order. The per-stack pin time is text
            // only, because stacking comes from the base class adding the moment once per copy.
            return new CardInfoStat[]
            {
                Stat("Pin time", "3s (+1s per stack)"),
                Stat("Slam damage", "25"),
                Stat("Enemy move speed", "-50%")
            };
        }
    }
}
