/*
 * Defines the rare Earth card "Tectonic Grip". Unlike the other element cards, it does work when
 * added to a player, by calling EarthCaster.Ensure.
 */
using UnityEngine;
using UnboundLib.Cards;
using TordeMex.Art;

namespace TordeMex.Elements
{
    public class TectonicGripCard : ElementCard
    {
        protected override string Title => "Tectonic Grip";
        protected override Element Element => Elements.Element.Earth;
        protected override string GetDescription() => "Block to grab the solid map piece under your cursor, then drag it for 1 second. Pieces return at the end of the point.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        /// <summary>
        /// Without this override, Earth would fall to ElementCard's EvilPurple default.
        /// </summary>
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;

        protected override GameObject GetCardArt() => CardArt.Template<TectonicGripArt>();

        protected override CardInfoStat[] GetStats()
        {
            // The "Uses" line is marked non-positive because it says the ability costs the block
            // cooldown.
            return new[] { Stat("Drag time", "1s (+0.5s per stack)"), Stat("Uses", "Block cooldown", false) };
        }

        /// <summary>
        /// Replaces the empty base OnAddCard, handing the player to EarthCaster.Ensure each time a
        /// copy is added.
        /// </summary>
        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            EarthCaster.Ensure(player);
        }
    }
}
