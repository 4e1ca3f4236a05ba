/*
 * Scales or cancels incoming damage for two card effects. The owner's StoneSkin measures how long
 * its player has stood grounded and nearly motionless, and broadcasts each change of state. The
 * RPC keeps a shared set of stone player IDs and drives the StoneLook shell on every client. A
 * Harmony prefix on DoDamage reads that set on whichever machine runs the damage. Before that it
 * asks Hollow whether this hit phases through, and if so it skips DoDamage.
 */
using System.Collections.Generic;
using HarmonyLib;
using TordeMex.Art;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Elements
{
    // The Stone element, the frontline: hold still for a second and you become Stone --
    // you take 40% less damage (more with extra Stone cards) until you move. The
    // stillness is decided on the owner and broadcast, so the damage reduction and the
    // look agree everywhere; the reduction itself acts on each damage's receiver, which
    // is authoritative for that receiver's own health.
    [HarmonyPatch(typeof(HealthHandler), nameof(HealthHandler.DoDamage))]
    internal static class DefenseDamagePatch
    {
        /// <summary>
        /// Hollow only counts hits where both the GameObject and the Player argument are present
        /// and that Player is not the one hurt; self-inflicted or sourceless hits neither advance
        /// nor trigger a phase.
        /// </summary>
        private static bool Prefix(HealthHandler __instance, ref Vector2 __0, GameObject __3, Player __4)
        {
            Player hurt = __instance.GetComponent<Player>() ?? __instance.GetComponentInParent<Player>();
            if (hurt == null)
            {
                return true;
            }
            // Hollow (Unmaker): every 4th hit on the bearer phases clean through.
            if (__3 != null && __4 != null && __4 != hurt && Hollow.ShouldPhase(hurt))
            {
                // Returning false skips DoDamage entirely, so a phased hit deals nothing.
                return false;
            }
            float mult = StoneSkin.DamageMultiplier(hurt);
            if (mult < 1f)
            {
                // Example: one Stone Skin copy at Earth power 1 gives a multiplier of 0.6, so a
                // damage vector of length 50 becomes 30.
                __0 = __0 * mult;
            }
            return true;
        }
    }

    public class StoneSkin : MonoBehaviour
    {
        public const float StillSeconds = 1f;
        public const float Reduction = 0.40f;
        public const float ExtraPerCopy = 0.10f;
        public const float MaxReduction = 0.7f;
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> Velocity =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");
        /// <summary>
        /// Player IDs currently stone; only RPC_SetStone and ClearAll write it, so every client
        /// reads the same state.
        /// </summary>
        private static readonly HashSet<int> stone = new HashSet<int>();

        private Player player;
        private float stillFor;
        private bool isStone;

        public static void Ensure(Player p)
        {
            if (p.GetComponent<StoneSkin>() == null)
            {
                p.gameObject.AddComponent<StoneSkin>().player = p;
            }
        }

        public static bool IsStone(Player p)
        {
            return p != null && stone.Contains(p.playerID);
        }

        public static float DamageMultiplier(Player p)
        {
            int copies = ElementRegistry.Copies(p, "Stone Skin");
            if (copies == 0 || !IsStone(p))
            {
                return 1f;
            }
            // Example: three copies at power 1.5 give (0.4 + 0.2) × 1.5 = 0.9, which is capped to
            // 0.7, so damage is multiplied by 0.3.
            float reduction = Mathf.Min(MaxReduction,
                (Reduction + ExtraPerCopy * (copies - 1)) * ElementRegistry.Power(p, Element.Earth));
            return 1f - reduction;
        }

        private void Update()
        {
            CharacterData data = player != null ? player.data : null;
            if (data == null || data.view == null || !data.view.IsMine)
            {
                return;
            }
            bool still = !data.dead && data.isPlaying && data.isGrounded &&
                         Velocity(data.playerVel).magnitude < 0.8f;
            // Any frame that is not still resets the timer, so the full second must be continuous.
            stillFor = still ? stillFor + Time.deltaTime : 0f;
            bool on = stillFor >= StillSeconds;
            // An RPC goes out only on a change of state, not every frame.
            if (on != isStone)
            {
                isStone = on;
                NetworkingManager.RPC(typeof(StoneSkin), nameof(RPC_SetStone), player.playerID, on);
            }
        }

        [UnboundRPC]
        public static void RPC_SetStone(int playerId, bool on)
        {
            if (on)
            {
                stone.Add(playerId);
            }
            else
            {
                stone.Remove(playerId);
            }
            foreach (var p in PlayerManager.instance.players)
            {
                if (p.playerID == playerId)
                {
                    StoneLook.Set(p, on);
                }
            }
        }

        /// <summary>
        /// Hides the shell for every ID in the set, then empties it; the per-player stillness
        /// timers are left as they are.
        /// </summary>
        public static void ClearAll()
        {
            foreach (var id in new List<int>(stone))
            {
                foreach (var p in PlayerManager.instance.players)
                {
                    if (p.playerID == id)
                    {
                        StoneLook.Set(p, false);
                    }
                }
            }
            stone.Clear();
        }
    }

    // The Stone look: a grey shell around a still, resting player.
    internal class StoneLook : MonoBehaviour
    {
        private SpriteRenderer shell;
        private float target;
        private float current;

        public static void Set(Player p, bool on)
        {
            var look = p.GetComponent<StoneLook>() ?? p.gameObject.AddComponent<StoneLook>();
            // The shell fades toward this target in Update; the grey burst plays only when turning
            // on.
            look.target = on ? 1f : 0f;
            if (on)
            {
                FireBurst.Spawn(p.transform.position, 1.4f, new Color(0.6f, 0.55f, 0.5f));
            }
        }

        private void Update()
        {
            if (shell == null)
            {
                var go = new GameObject("StoneShell");
                go.transform.SetParent(transform, false);
                shell = go.AddComponent<SpriteRenderer>();
                shell.sprite = ArtSprites.SolidCircle;
                shell.sortingOrder = 49;
            }
            // At 6 per second a full fade in or out takes about 0.17 seconds; below 0.01 the
            // renderer is switched off.
            current = Mathf.MoveTowards(current, target, Time.deltaTime * 6f);
            shell.enabled = current > 0.01f;
            shell.transform.localScale = Vector3.one * (1.7f + 0.1f * Mathf.Sin(Time.time * 2f));
            shell.color = new Color(0.55f, 0.5f, 0.45f, 0.55f * current);
        }
    }

    // Hollow: every few hits on the bearer phase clean through -- every 4th with one
    // copy, more often with extra copies, but never more than every 2nd.
    public static class Hollow
    {
        private static readonly Dictionary<int, int> hitsTaken = new Dictionary<int, int>();

        public static bool ShouldPhase(Player p)
        {
            int copies = ElementRegistry.Copies(p, "Hollow");
            if (copies == 0)
            {
                return false;
            }
            // Example: one copy phases every 4th hit, two every 3rd, three or more every 2nd.
            int every = Mathf.Max(2, 5 - copies);
            // A player with no entry starts at zero; the count only grows until ClearAll.
            hitsTaken.TryGetValue(p.playerID, out int hits);
            hits++;
            hitsTaken[p.playerID] = hits;
            if (hits % every != 0)
            {
                return false;
            }
            VoidBurst.Spawn(p.transform.position);
            return true;
        }

        public static void ClearAll()
        {
            hitsTaken.Clear();
        }
    }
}
