/*
 * Defines the Gravity Crush card. Its one link to gameplay is the GravityCrush moment that the
 * base class adds to the player's tracker. The rest describes the card for display.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Cards
{
    public class GravityCrushCard : MomentCard
    {
        protected override Moment Moment => TordeMex.Moment.GravityCrush;

        protected override GameObject GetCardArt()
        {
            return CardArt.Template<GravityCrushArt>();
        }

        protected override string GetTitle()
        {
            return "Gravity Crush";
        }

        protected override string GetDescription()
        {
            return "Blocking opens a gravity well under your cursor. After 0.5s it yanks enemies and objects to its centre, hurting them. Block to escape it.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.TechWhite;
        }

        protected override CardInfoStat[] GetStats()
        {
            // "10-50" is shown exactly as written, because Stat leaves the simple-amount field
            // unassigned. The same goes for "+2".
            return new CardInfoStat[]
            {
                Stat("Crush damage", "10-50"),
                Stat("Zone size per stack", "+2")
            };
        }
    }
}
