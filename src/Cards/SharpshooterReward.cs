/*
 * Shared base for the challenge reward cards, plus the Sharpshooter reward. Title and description
 * come from the challenge definition, while rarity, enablement and mod name are fixed.
 */
using UnityEngine;
using TordeMex.Art;
using TordeMex.Challenges;

namespace TordeMex.Cards
{
    public abstract class RewardCard : UnboundLib.Cards.CustomCard
    {
        protected abstract ChallengeId Challenge { get; }
        protected ChallengeDef Def => ChallengeList.Get(Challenge);

        protected override string GetTitle() => Def.Name;

        /// <summary>
        /// With Goal "Win Rounds" and Target 3, this reads "Challenge reward: win rounds (3)."
        /// </summary>
        protected override string GetDescription() =>
            "Challenge reward: " + Def.Goal.ToLower() + " (" + Def.Target + ").";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        /// <summary>
        /// Returning false leaves each reward disabled by default in UnboundLib, keeping it out of
        /// the regular card pool.
        /// </summary>
        public override bool GetEnabled() => false;

        public override string GetModName() => EpicGamerPlugin.ModInitials;

        /// <summary>
        /// Left empty, because all stat changes come from SetupCard values.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        /// <summary>
        /// Every line is marked positive, and an unassigned SimpleAmount keeps the amount text
        /// exactly as given.
        /// </summary>
        protected static CardInfoStat Stat(string stat, string amount)
        {
            return new CardInfoStat
            {
                positive = true,
                stat = stat,
                amount = amount,
                simepleAmount = CardInfoStat.SimpleAmount.notAssigned
            };
        }
    }

    public class SharpshooterReward : RewardCard
    {
        protected override ChallengeId Challenge => ChallengeId.Sharpshooter;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;

        protected override GameObject GetCardArt() => CardArt.Template<SharpshooterArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // Factors of 1.25 and 1.4 match the +25% damage and +40% bullet speed lines.
            gun.damage = 1.25f;
            gun.projectileSpeed = 1.4f;
        }

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[] { Stat("Damage", "+25%"), Stat("Bullet speed", "+40%") };
    }
}
