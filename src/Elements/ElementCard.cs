/*
 * Provides the shared base for this mod's elemental cards. ElementCard turns a subclass's Title
 * and Element into the card title and theme colour, sets every card to allow multiple copies, and
 * offers a Stat helper for stat lines. ElementBuffCard narrows it for the rare per-element buff
 * cards and writes their description from the element name.
 */
using UnityEngine;
using UnboundLib.Cards;

namespace TordeMex.Elements
{
    public abstract class ElementCard : CustomCard
    {
        protected abstract string Title { get; }
        protected abstract Element Element { get; }

        protected override string GetTitle() => Title;
        public override string GetModName() => "EGM";

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            // With multiple copies allowed, a player can hold several of the same card. The "per
            // stack" stat texts and ElementRegistry.Copies both count these copies.
            cardInfo.allowMultiple = true;
        }

        /// <summary>
        /// The base adds nothing to the player. Subclasses such as TectonicGripCard override this
        /// to hook in their behaviour.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            // Gravity, Earth, Air and Void have no case and fall to EvilPurple unless a subclass
            // overrides GetTheme.
            switch (Element)
            {
                case Element.Fire: return CardThemeColor.CardThemeColorType.DestructiveRed;
                case Element.Lightning: return CardThemeColor.CardThemeColorType.TechWhite;
                case Element.Ice: return CardThemeColor.CardThemeColorType.ColdBlue;
                case Element.Poison: return CardThemeColor.CardThemeColorType.PoisonGreen;
                default: return CardThemeColor.CardThemeColorType.EvilPurple;
            }
        }

        /// <summary>
        /// Subclasses pass positive = false for lines such as "Needs" that list a requirement
        /// rather than a bonus.
        /// </summary>
        protected static CardInfoStat Stat(string stat, string amount, bool positive = true)
        {
            return new CardInfoStat { positive = positive, stat = stat, amount = amount, simepleAmount = CardInfoStat.SimpleAmount.notAssigned };
        }
    }

    public abstract class ElementBuffCard : ElementCard
    {
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        /// <summary>
        /// Produces, for Fire, text like "All your Fire cards get stronger: +30% Fire power, plus
        /// +10% for each Fire card you own. Stacks." This matches the formula in
        /// ElementRegistry.Power.
        /// </summary>
        protected override string GetDescription()
        {
            return "All your " + Element.ToString() + " cards get stronger: +30% " + Element.ToString()
                + " power, plus +10% for each " + Element.ToString() + " card you own. Stacks.";
        }
    }
}
