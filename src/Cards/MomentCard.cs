/*
 * Base for every Moment card. It turns adding or removing a card into AddCard or RemoveCard calls
 * on the player's MomentsTracker, keyed by the subclass's Moment. It also supplies shared defaults
 * for art, mod name and stat lines.
 */
using UnboundLib.Cards;
using UnityEngine;

namespace TordeMex.Cards
{
    public abstract class MomentCard : CustomCard
    {
        protected abstract Moment Moment { get; }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            // allowMultiple lets the same card be picked again. Each copy then runs OnAddCard and
            // registers its Moment once more.
            cardInfo.allowMultiple = true;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            MomentsTracker.For(player).AddCard(Moment);
        }

        public override void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Looks up an existing tracker only, so removing a card from a player who has no
            // tracker does nothing.
            var tracker = player.GetComponent<MomentsTracker>();
            if (tracker != null)
            {
                tracker.RemoveCard(Moment);
            }
        }

        protected override GameObject GetCardArt()
        {
            return null;
        }

        public override string GetModName()
        {
            return EpicGamerPlugin.ModInitials;
        }

        /// <summary>
        /// Builds one stat row whose amount text is shown as given, because the simple amount is
        /// left unassigned. positive defaults to true.
        /// </summary>
        protected static CardInfoStat Stat(string stat, string amount, bool positive = true)
        {
            return new CardInfoStat
            {
                positive = positive,
                stat = stat,
                amount = amount,
                simepleAmount = CardInfoStat.SimpleAmount.notAssigned
            };
        }
    }
}
