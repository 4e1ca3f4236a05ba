/*
 * Declares the challenge reward cards. Each is a RewardCard that names its challenge, colour theme
 * and art animator type, and lists its stat lines. Cards that change numbers do it in SetupCard by
 * writing to the Gun, CharacterStatModifiers or Block passed in. Under UnboundLib these card-side
 * values take effect when the card is picked: as factors for fields such as damage, and as added
 * amounts for counts such as jumps or bounces. Each GetStats label states the resulting change.
 * Seven cards override no SetupCard, so this file changes no value for them.
 */
using UnityEngine;
using TordeMex.Art;

namespace TordeMex.Cards
{
    public class UntouchableReward : RewardCard
    {
        /// <summary>
        /// The challenge id selects the definition that supplies the title and description. The
        /// theme and art are chosen separately here.
        /// </summary>
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Untouchable;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DefensiveBlue;
        /// <summary>
        /// Each reward passes its own animator type to CardArt.Template.
        /// </summary>
        protected override GameObject GetCardArt() => CardArt.Template<UntouchableArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // cdMultiplier 0.6 scales block cooldown to 60%, which is the -40% shown.
            block.cdMultiplier = 0.6f;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Block cooldown", "-40%") };
    }

    public class SerialClutcherReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.SerialClutcher;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;
        protected override GameObject GetCardArt() => CardArt.Template<SerialClutcherArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // A health factor of 1.5, shown as +50%.
            statModifiers.health = 1.5f;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("HP", "+50%") };
    }

    public class MarathonReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Marathon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override GameObject GetCardArt() => CardArt.Template<MarathonArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // numberOfJumps is a count added to the player's own. Gravity 0.8 scales gravity to
            // 80%, the -20% shown.
            statModifiers.numberOfJumps = 1;
            statModifiers.gravity = 0.8f;
        }

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[] { Stat("Jumps", "+1"), Stat("Gravity", "-20%") };
    }

    public class UnderdogReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Underdog;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.ColdBlue;
        protected override GameObject GetCardArt() => CardArt.Template<UnderdogArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // One extra respawn, shown to the player as an extra life.
            statModifiers.respawns = 1;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Life", "+1") };
    }

    public class PacifistReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Pacifist;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<PacifistArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // Adds one projectile per shot. spread 0.08 gives the shots an angle to fan across.
            gun.numberOfProjectiles = 1;
            gun.spread = 0.08f;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Bullets per shot", "+1") };
    }

    public class RampageReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Rampage;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<RampageArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // Both fields are factors of 1.15, matching the two +15% lines.
            gun.damage = 1.15f;
            statModifiers.movementSpeed = 1.15f;
        }

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[] { Stat("Damage", "+15%"), Stat("Move speed", "+15%") };
    }

    public class HitStreakReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.HitStreak;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;
        protected override GameObject GetCardArt() => CardArt.Template<HitStreakArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // The +33% label matches 1 / 0.75 ≈ 1.33. So a value below 1 scales the time between
            // shots, and a smaller number means faster attacks.
            gun.attackSpeed = 0.75f;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Attack speed", "+33%") };
    }

    public class BounceLordReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.BounceLord;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<BounceLordArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // Adds two bounces to each bullet.
            gun.reflects = 2;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Bounces", "+2") };
    }

    public class TrickShotReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.TrickShot;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;
        protected override GameObject GetCardArt() => CardArt.Template<TrickShotArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // A factor of 1.5 applied on each bounce, shown as +50% per bounce.
            gun.dmgMOnBounce = 1.5f;
        }

        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Damage per bounce", "+50%") };
    }

    public class CrowdControlReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.CrowdControl;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<CrowdControlArt>();
        /// <summary>
        /// The gravity-zone line is display text only, since this class sets no field.
        /// </summary>
        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Gravity zone size", "+50%") };
    }

    public class SnipeReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Snipe;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<SnipeArt>();

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // Factors of 1.6 and 1.2 give the +60% bullet speed and +20% damage lines.
            gun.projectileSpeed = 1.6f;
            gun.damage = 1.2f;
        }

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[] { Stat("Bullet speed", "+60%"), Stat("Damage", "+20%") };
    }

    public class PyromaniacReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Pyromaniac;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;
        protected override GameObject GetCardArt() => CardArt.Template<PyromaniacArt>();
        /// <summary>
        /// Like the cards after it, this one only supplies theme, art and a stat line.
        /// </summary>
        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Burn damage", "+50%") };
    }

    public class OverloadReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Overload;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<OverloadArt>();
        /// <summary>
        /// Stat lines appear in array order, so arcs are listed above stun cooldown.
        /// </summary>
        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[] { Stat("Arcs", "+1"), Stat("Stun cooldown", "-50%") };
    }

    public class ColdBloodedReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.ColdBlooded;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.ColdBlue;
        protected override GameObject GetCardArt() => CardArt.Template<ColdBloodedArt>();
        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Ice effect time", "+50%") };
    }

    public class PlagueDoctorReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.PlagueDoctor;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.PoisonGreen;
        protected override GameObject GetCardArt() => CardArt.Template<PlagueDoctorArt>();
        /// <summary>
        /// The stat line states a rule rather than a number, so the amount field holds text, and
        /// Stat still marks it positive.
        /// </summary>
        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Poisoned enemies", "Can't heal") };
    }

    public class LandslideReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.Landslide;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override GameObject GetCardArt() => CardArt.Template<LandslideArt>();
        /// <summary>
        /// Two lines are listed, but no value is written by this class.
        /// </summary>
        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[] { Stat("Platform size & time", "+50%"), Stat("Drag time", "+50%") };
    }

    public class IntoTheVoidReward : RewardCard
    {
        protected override Challenges.ChallengeId Challenge => Challenges.ChallengeId.IntoTheVoid;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<IntoTheVoidArt>();
        /// <summary>
        /// The amount reads "+3 radius", an added size rather than a percentage.
        /// </summary>
        protected override CardInfoStat[] GetStats() => new CardInfoStat[] { Stat("Unmake area", "+3 radius") };
    }
}
