// Stand-in for the game's card classes (global namespace): the card's data, the stat applier
// that multiplies or adds a card's values onto a player and calls the card's OnAddCard, the card
// bar, and the card choice that draws from the pool.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnboundLib.Cards;
using UnityEngine;

public class CardInfo : MonoBehaviour
{
    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }

    public string cardName;
    public string cardDestription;
    public bool allowMultiple = true;
    internal Rarity rarity;
    internal CardThemeColor.CardThemeColorType colorTheme;
    internal CardInfoStat[] cardStats = new CardInfoStat[0];
    internal GameObject cardArt;
}

public class CardInfoStat
{
    public enum SimpleAmount
    {
        notAssigned
    }

    public bool positive;
    public string stat;
    public string amount;
    public SimpleAmount simepleAmount;
}

public class CardThemeColor
{
    public enum CardThemeColorType
    {
        DestructiveRed,
        FirepowerYellow,
        DefensiveBlue,
        TechWhite,
        EvilPurple,
        PoisonGreen,
        NatureBrown,
        ColdBlue,
        MagicPink
    }
}

/// <summary>Applies the card it sits on to playerToUpgrade: multipliers and additions onto the
/// player's gun, stats and block, then the card's own OnAddCard.</summary>
public class ApplyCardStats : MonoBehaviour
{
    private bool done;
    private Player playerToUpgrade;
    private Gun myGun;
    private CharacterStatModifiers myStats;
    private Block myBlock;
    private CardInfo card;

    private void Start()
    {
        myGun = GetComponent<Gun>();
        myStats = GetComponent<CharacterStatModifiers>();
        myBlock = GetComponent<Block>();
        card = GetComponent<CardInfo>();
    }

    /// <summary>The game's pick: the picked card goes to the player.</summary>
    internal void Pick(Player player)
    {
        Start();
        done = false;
        playerToUpgrade = player;
        ApplyStats();
    }

    private void ApplyStats()
    {
        if (done) return;
        done = true;
        CharacterData data = playerToUpgrade.data;
        Gun gun = data.weaponHandler.gun;
        gun.damage *= myGun.damage;
        gun.attackSpeed *= myGun.attackSpeed;
        gun.projectileSpeed *= myGun.projectileSpeed;
        gun.dmgMOnBounce *= myGun.dmgMOnBounce;
        gun.reflects += myGun.reflects;
        gun.numberOfProjectiles += myGun.numberOfProjectiles;
        gun.spread += myGun.spread;
        CharacterStatModifiers stats = data.stats;
        stats.movementSpeed *= myStats.movementSpeed;
        stats.gravity *= myStats.gravity;
        stats.health *= myStats.health;
        stats.numberOfJumps += myStats.numberOfJumps;
        stats.respawns += myStats.respawns;
        data.maxHealth *= myStats.health;
        data.health *= myStats.health;
        data.jumps += myStats.numberOfJumps;
        data.remainingRespawns += myStats.respawns;
        Gravity gravity = playerToUpgrade.GetComponent<Gravity>();
        gravity.gravityForce *= myStats.gravity;
        data.block.cdMultiplier *= myBlock.cdMultiplier;
        data.currentCards.Add(card);
        GetComponent<CustomCard>()?.OnAddCard(playerToUpgrade, gun, gun.GetComponentInChildren<GunAmmo>(), data,
            data.healthHandler, gravity, data.block, stats);
    }
}

public class CardBarHandler : MonoBehaviour
{
    public static CardBarHandler instance;

    /// <summary>The cards shown on each player's bar.</summary>
    internal readonly Dictionary<int, List<string>> bars = new Dictionary<int, List<string>>();

    public void AddCard(int teamId, CardInfo card)
    {
        if (!bars.TryGetValue(teamId, out var bar)) bars[teamId] = bar = new List<string>();
        bar.Add(card.cardName);
    }
}

public class CardChoice : MonoBehaviour
{
    public static CardChoice instance;

    public CardInfo[] cards = new CardInfo[0];
    public int pickrID = -1;
    public bool IsPicking;

    internal static void AddToPool(CardInfo card) => instance.cards = instance.cards.Append(card).ToArray();

    /// <summary>Draws one card for the picker, as the game does for each card shown.</summary>
    internal CardInfo Draw(Player picker)
    {
        IsPicking = true;
        pickrID = picker.playerID;
        GameObject drawn = GetRanomCard();
        return drawn != null ? drawn.GetComponent<CardInfo>() : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private GameObject GetRanomCard()
    {
        if (cards.Length == 0) return null;
        return cards[UnityEngine.Random.Range(0, cards.Length)].gameObject;
    }
}
