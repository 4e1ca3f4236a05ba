/*
 * Builds a reward card for each challenge and hands it to a player when they complete that
 * challenge. Register builds one custom card per challenge and stores its CardInfo by challenge
 * id. Later, RPC_Grant finds the player and the card, applies the card's stats, adds the card to
 * the player's card bar and plays the completion effect. A per-game set of granted pairs, cleared
 * by ResetForGame, keeps any reward from being granted twice.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using UnboundLib.Cards;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Challenges
{
    public static class ChallengeRewards
    {
        /// <summary>
        /// Filled by the build callbacks in Register; a challenge id with no entry here can't be
        /// granted.
        /// </summary>
        private static readonly Dictionary<ChallengeId, CardInfo> cards = new Dictionary<ChallengeId, CardInfo>();

        /// <summary>player|challenge pairs already granted this game.</summary>
        private static readonly HashSet<string> granted = new HashSet<string>();

        /// <summary>
        /// Call this at the start of each game so rewards granted in an earlier game can be granted
        /// again.
        /// </summary>
        public static void ResetForGame() => granted.Clear();

        /// <summary>True for a challenge reward card.</summary>
        public static bool IsRewardCard(string cardName)
        {
            foreach (var def in ChallengeList.All)
            {
                // A reward card is recognised by sharing its challenge's name, compared without
                // regard to case.
                if (string.Equals(def.Name, cardName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public static void Register()
        {
            Build<Cards.SharpshooterReward>(ChallengeId.Sharpshooter);
            Build<Cards.UntouchableReward>(ChallengeId.Untouchable);
            Build<Cards.SerialClutcherReward>(ChallengeId.SerialClutcher);
            Build<Cards.MarathonReward>(ChallengeId.Marathon);
            Build<Cards.UnderdogReward>(ChallengeId.Underdog);
            Build<Cards.PacifistReward>(ChallengeId.Pacifist);
            Build<Cards.RampageReward>(ChallengeId.Rampage);
            Build<Cards.HitStreakReward>(ChallengeId.HitStreak);
            Build<Cards.BounceLordReward>(ChallengeId.BounceLord);
            Build<Cards.TrickShotReward>(ChallengeId.TrickShot);
            Build<Cards.CrowdControlReward>(ChallengeId.CrowdControl);
            Build<Cards.SnipeReward>(ChallengeId.Snipe);
            Build<Cards.PyromaniacReward>(ChallengeId.Pyromaniac);
            Build<Cards.OverloadReward>(ChallengeId.Overload);
            Build<Cards.ColdBloodedReward>(ChallengeId.ColdBlooded);
            Build<Cards.PlagueDoctorReward>(ChallengeId.PlagueDoctor);
            Build<Cards.LandslideReward>(ChallengeId.Landslide);
            Build<Cards.IntoTheVoidReward>(ChallengeId.IntoTheVoid);
        }

        /// <summary>Stretch the gravity hole zone if the player holds the Crowd Control card.</summary>
        public static float GravityZoneMultiplier(Player caster)
        {
            // A caster holding Crowd Control gets a zone 1.5 times as large; everyone else gets
            // the unchanged size.
            return ChallengeList.HasCard(caster, ChallengeList.Get(ChallengeId.CrowdControl).Name)
                ? 1.5f : 1f;
        }

        private static void Build<T>(ChallengeId id) where T : CustomCard
        {
            // The callback runs when the card is built and stores its CardInfo; if the same id is
            // built twice, the later card is kept.
            CustomCard.BuildCard<T>(info => cards[id] = info);
        }

        /// <summary>Adds the reward card from outside a card effect.</summary>
        [UnboundRPC]
        public static void RPC_Grant(int playerId, int challenge)
        {
            var id = (ChallengeId)challenge;

            Player player = null;

            // The loop has no early exit, so if two players share an id the last one wins.
            foreach (var p in PlayerManager.instance.players)
            {
                if (p.playerID == playerId)
                {
                    player = p;
                }
            }

            if (player == null || !cards.TryGetValue(id, out var info) || info == null)
            {
                EpicGamerPlugin.Log("Couldn't grant reward for " + id + " to player " + playerId);
                return;
            }

            // The pair is recorded before the held-card check, keyed like "1:4" for player 1 and
            // challenge 4. A second call for the same pair is therefore skipped, even when the
            // first call found the card already held.
            if (!granted.Add(playerId + ":" + challenge) || ChallengeList.HasCard(player, info.cardName))
            {
                EpicGamerPlugin.Log("Skipped duplicate reward " + info.cardName + " for player " + (playerId + 1));
                return;
            }

            EpicGamerPlugin.Log("Granting reward " + info.cardName + " to player " + (playerId + 1));

            try
            {
                // Invokes the private Start and ApplyStats methods through reflection. In between,
                // done is set to false and playerToUpgrade is set to this player; the card is then
                // shown on that player's card bar.
                var apply = info.GetComponent<ApplyCardStats>();
                AccessTools.Method(typeof(ApplyCardStats), "Start").Invoke(apply, null);
                Traverse.Create(apply).Field("done").SetValue(false);
                Traverse.Create(apply).Field("playerToUpgrade").SetValue(player);
                AccessTools.Method(typeof(ApplyCardStats), "ApplyStats").Invoke(apply, null);

                CardBarHandler.instance.AddCard(player.playerID, info);
            }
            catch (Exception e)
            {
                EpicGamerPlugin.Log("Granting " + info.cardName + " failed: " + e);
            }

            // The effect plays even when applying the card threw, because the exception is only
            // logged.
            ChallengeCompleteFx.Play(player, ChallengeList.Get(id), info);
        }
    }
}
