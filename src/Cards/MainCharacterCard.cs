/*
 * Defines the Main Character card. The base class adds the MainCharacter moment to the player's
 * tracker on pickup. The overrides here give the card its art, title, Rare rarity, pink theme and
 * stat rows.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class MainCharacterCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.MainCharacter;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<MainCharacterArt>();
        }

        protected override string GetTitle()
        {
            return "Main Character";
        }

        protected override string GetDescription()
        {
            // The "2+ enemies" condition is wording only. No check for it is made in this class.
            return "Last one alive on your team against 2+ enemies? Power up and your block resets.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.MagicPink;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new CardInfoStat[]
            {
                Stat("Damage", "+50%"),
                Stat("Move speed", "+30%")
            };
        }
    }
}
