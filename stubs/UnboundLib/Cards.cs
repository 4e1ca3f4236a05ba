// Stand-in for UnboundLib's card builder and card registry (UnboundLib.Cards, UnboundLib.Utils):
// BuildCard makes a hidden card object with the game's card components, fills CardInfo from the
// card's methods, lets the card set itself up, registers it and, when enabled, puts it in the
// game's draw pool.
using System;
using System.Collections.Generic;
using System.Linq;
using UnboundLib.Utils;
using UnityEngine;

namespace UnboundLib.Cards
{
    public abstract class CustomCard : MonoBehaviour
    {
        protected abstract string GetTitle();
        protected abstract string GetDescription();
        protected abstract CardInfo.Rarity GetRarity();
        protected abstract CardThemeColor.CardThemeColorType GetTheme();
        protected abstract CardInfoStat[] GetStats();
        protected abstract GameObject GetCardArt();

        public virtual bool GetEnabled() => true;

        public virtual string GetModName() => "Modded";

        public virtual void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
        }

        public abstract void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health,
            Gravity gravity, Block block, CharacterStatModifiers characterStats);

        public virtual void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health,
            Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        public static void BuildCard<T>() where T : CustomCard => BuildCard<T>(null);

        public static void BuildCard<T>(Action<CardInfo> callback) where T : CustomCard
        {
            var go = new GameObject(typeof(T).Name);
            // A template: hidden, so its components never run, and kept across scenes.
            go.SetActive(false);
            DontDestroyOnLoad(go);
            var info = go.AddComponent<CardInfo>();
            var gun = go.AddComponent<Gun>();
            var apply = go.AddComponent<ApplyCardStats>();
            var stats = go.AddComponent<CharacterStatModifiers>();
            var block = go.AddComponent<Block>();
            T card = go.AddComponent<T>();
            info.cardName = card.GetTitle();
            info.cardDestription = card.GetDescription();
            info.rarity = card.GetRarity();
            info.colorTheme = card.GetTheme();
            info.cardStats = card.GetStats() ?? new CardInfoStat[0];
            info.cardArt = card.GetCardArt();
            go.name = "__" + card.GetModName() + "__" + info.cardName;
            card.SetupCard(info, gun, apply, stats, block);
            CardManager.cards[go.name] = new Card(info, card.GetEnabled());
            if (card.GetEnabled()) CardChoice.AddToPool(info);
            callback?.Invoke(info);
        }
    }
}

namespace UnboundLib.Utils
{
    public class Card
    {
        public readonly CardInfo cardInfo;
        public readonly bool enabled;

        public Card(CardInfo cardInfo, bool enabled)
        {
            this.cardInfo = cardInfo;
            this.enabled = enabled;
        }
    }

    public class CardManager : MonoBehaviour
    {
        public static Dictionary<string, Card> cards = new Dictionary<string, Card>();

        /// <summary>The card with this title, as a player names it when picking.</summary>
        public static CardInfo Find(string title) => cards.Values
            .Select(c => c.cardInfo)
            .FirstOrDefault(i => string.Equals(i.cardName, title, StringComparison.OrdinalIgnoreCase));
    }
}
