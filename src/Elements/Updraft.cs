/*
 * Turns a jump into an upward launch of nearby enemies. A Harmony postfix on Jump hands the
 * jumper's data to OnJump. On the owner, OnJump checks the card, the absence of a GravityPin and a
 * 0.35-second per-player cooldown, then broadcasts RPC_Gust. Each client then finds the jumper,
 * draws the gust and lifts only the enemies in range whose view it owns.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Elements
{
    // The Air element: a jump becomes a gust that hurls nearby enemies into the air --
    // owner-decided, applied where each enemy is the authority for its own velocity.
    public static class Updraft
    {
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> Velocity =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");
        private static readonly Dictionary<int, float> lastGust = new Dictionary<int, float>();

        public const float Radius = 4.5f;
        public const float LaunchSpeed = 22f;
        public const float Cooldown = 0.35f;

        internal static void OnJump(CharacterData data)
        {
            Player p = data != null ? data.player : null;
            if (p == null || data.view == null || !data.view.IsMine || data.dead)
            {
                return;
            }
            if (ElementRegistry.Copies(p, "Updraft") == 0 || p.GetComponent<GravityPin>() != null)
            {
                return;
            }
            // A player with no stored time has never gusted and is never on cooldown.
            if (lastGust.TryGetValue(p.playerID, out float at) && Time.time - at < Cooldown)
            {
                return;
            }
            // The time is stored before the RPC, so a second jump inside the cooldown is dropped
            // locally.
            lastGust[p.playerID] = Time.time;
            NetworkingManager.RPC(typeof(Updraft), nameof(RPC_Gust), p.playerID);
        }

        [UnboundRPC]
        public static void RPC_Gust(int playerId)
        {
            Player owner = null;
            foreach (var p in PlayerManager.instance.players)
            {
                if (p.playerID == playerId)
                {
                    owner = p;
                }
            }
            if (owner == null)
            {
                return;
            }
            int copies = ElementRegistry.Copies(owner, "Updraft");
            float power = ElementRegistry.Power(owner, Element.Air);
            // Example: two copies at Air power 1 give a radius of 5.5; the same copies at power 2
            // give 11.
            float radius = (Radius + 1f * (copies - 1)) * power;
            Vector3 origin = owner.transform.position;
            FireBurst.Spawn(origin + Vector3.down * 0.6f, radius, new Color(0.85f, 0.95f, 1f));

            foreach (var p in PlayerManager.instance.players)
            {
                if (p == null || p.data.dead || p.teamID == owner.teamID ||
                    Vector2.Distance(p.transform.position, origin) > radius)
                {
                    continue;
                }
                if (p.data.view == null || !p.data.view.IsMine)
                {
                    continue; // the enemy applies its own launch where it is authoritative
                }
                Vector2 v = Velocity(p.data.playerVel);
                // Max keeps an upward speed already above the launch value, and horizontal speed
                // is left as it was; at power 4 the floor is 22 × 2 = 44.
                v.y = Mathf.Max(v.y, LaunchSpeed * Mathf.Sqrt(power));
                Velocity(p.data.playerVel) = v;
            }
        }
    }

    [HarmonyPatch(typeof(PlayerJump), nameof(PlayerJump.Jump))]
    internal static class UpdraftJumpPatch
    {
        private static void Postfix(PlayerJump __instance)
        {
            // Any exception is logged and swallowed, so a failed gust never breaks the jump that
            // already ran.
            try
            {
                Updraft.OnJump(__instance.GetComponent<CharacterData>());
            }
            catch (System.Exception e)
            {
                EpicGamerPlugin.Log("Updraft failed: " + e.Message);
            }
        }
    }
}
