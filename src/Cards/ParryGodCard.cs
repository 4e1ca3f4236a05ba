using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    /// <summary>
    /// Behaviour comes from Moment.ParryGod. The 3s cooldown and its 0.75s reduction per stack are
    /// text here, so for example two stacks should read 2.25s.
    /// </summary>
    public class ParryGodCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.ParryGod;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<ParryGodArt>();
        }

        protected override string GetTitle()
        {
            return "Parry God";
        }

        protected override string GetDescription()
        {
            return "Blocking a bullet fully recharges your block (at most once every 3s).";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DefensiveBlue;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Block on parry", "Recharged"),
                Stat("Cooldown", "3s (-0.75s per stack)")
            };
        }
    }
}
