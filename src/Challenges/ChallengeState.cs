/*
 * Holds the challenge settings: a master switch plus a bitmask of disabled challenges, one bit per
 * ChallengeId. Init loads both from the config file. The menu and Toggle change them, and Push
 * sends the host's values to the other clients through RPC_Sync, which overwrites theirs.
 * LockInForGame copies the current values into the Active properties that IsActive and the HUD
 * read, so later changes take effect only at the next lock-in.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using Photon.Pun;
using UnboundLib;
using UnboundLib.Networking;
using UnboundLib.Utils.UI;
using UnityEngine;
using UnityEngine.Events;

namespace TordeMex.Challenges
{
    public static class ChallengeState
    {
        private static ConfigEntry<bool> enabledConfig;

        private static readonly Dictionary<ChallengeId, ConfigEntry<bool>> challengeConfig =
            new Dictionary<ChallengeId, ConfigEntry<bool>>();

        public static bool Enabled { get; private set; }

        public static int DisabledMask { get; private set; }

        // What's actually in use this game.
        public static bool ActiveThisGame { get; private set; }

        public static int ActiveDisabledMask { get; private set; }

        /// <summary>
        /// A set bit means disabled: challenge id 2 is active only while the bit with value 4 is
        /// clear and challenges are on this game.
        /// </summary>
        public static bool IsActive(ChallengeId id) => ActiveThisGame && (ActiveDisabledMask & (1 << (int)id)) == 0;

        // Fixes the settings for the game, so the host flipping the switch mid game does nothing.
        // Challenges stay off when every single one is turned off.
        public static void LockInForGame()
        {
            // With N challenges, a mask with the low N bits set means every one is off (7 when
            // there are three), and that case counts as challenges being off.
            ActiveThisGame = Enabled && DisabledMask != (1 << ChallengeList.All.Length) - 1;
            ActiveDisabledMask = DisabledMask;
        }

        public static void Init(ConfigFile cfg)
        {
            // The master switch defaults to off, while each challenge defaults to on.
            enabledConfig = cfg.Bind("Challenges", "Enabled", false,
                "Play with challenges: complete them during a game to earn their reward cards. Host's setting applies.");
            Enabled = enabledConfig.Value;

            foreach (var def in ChallengeList.All)
            {
                var entry = cfg.Bind("Challenges", def.Name, true,
                    "Include the " + def.Name + " challenge. Host's setting applies.");

                challengeConfig[def.Id] = entry;

                if (!entry.Value)
                {
                    // Only disabled challenges set a bit, so a fresh config gives a mask of 0.
                    DisabledMask |= (1 << (int)def.Id);
                }
            }
        }

        /// <summary>Only the host in a room, or offline, can change the settings.</summary>
        public static bool CanChange => PhotonNetwork.OfflineMode || !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient;

        public static void Toggle()
        {
            if (!CanChange)
            {
                return;
            }

            Enabled = !Enabled;
            enabledConfig.Value = Enabled;
            Push();
        }

        private static void SetChallenge(ChallengeId id, bool on)
        {
            challengeConfig[id].Value = on;

            if (on)
            {
                DisabledMask &= ~(1 << (int)id);
            }
            else
            {
                DisabledMask |= (1 << (int)id);
            }

            Push();
        }

        public static void Push()
        {
            // Only the master client in an online room broadcasts; offline or outside a room there
            // is nobody to sync with.
            if (PhotonNetwork.OfflineMode || !PhotonNetwork.InRoom || !PhotonNetwork.IsMasterClient)
            {
                return;
            }

            // Sent to the other clients only, since the host already holds these values.
            NetworkingManager.RPC_Others(typeof(ChallengeState), nameof(RPC_Sync), new object[] { Enabled, DisabledMask });
        }

        [UnboundRPC]
        public static void RPC_Sync(bool enabled, int disabledMask)
        {
            // This overwrites only the live settings. The config file is left as it is, and the
            // active settings wait for LockInForGame.
            Enabled = enabled;
            DisabledMask = disabledMask;
        }

        public static void BuildMenu(GameObject menu)
        {
            MenuHandler.CreateText("VALTEMEX'S EPIC GAMER MOMENTS", menu, out _, 60);
            MenuHandler.CreateText("Challenges: finish one during a game to earn its reward card. The switch is also under the game mode button in the online lobby. Only the host's settings count.", menu, out _, 26);
            MenuHandler.CreateToggle(Enabled, "Play with challenges", menu, (bool on) => { Enabled = on; enabledConfig.Value = on; Push(); }, 34);
            MenuHandler.CreateText(" ", menu, out _, 20);
            MenuHandler.CreateText("Turn off challenges you don't like:", menu, out _, 30);

            foreach (var def in ChallengeList.All)
            {
                // Copied into a local so each toggle's callback refers to its own challenge.
                var id = def.Id;

                MenuHandler.CreateToggle(challengeConfig[id].Value,
                    def.Name + "  -  " + def.Goal + " (" + def.Target + ")  >  " + def.Reward,
                    menu, (bool on) => SetChallenge(id, on), 24);
            }
        }
    }
}
