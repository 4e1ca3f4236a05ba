/*
 * Turns bullet impacts into elemental effects and keeps each player's elemental status over time.
 * Harmony postfixes on ProjectileHit.Hit and RayHitReflect.DoHitEffect pass every impact to
 * ElementHits. ElementHits does its work only on the shooter's machine: it picks arc and rift
 * targets locally and broadcasts RPCs, so every client applies the same damage and statuses.
 * ElementStatus sits on each struck player and holds burn, venom, corrosion, slip and lag timers.
 * It deals DoT ticks only on that player's own machine and drives the aura sprites. InputLagPatch
 * and PoisonHealBlockPatch read that status to delay input and refuse healing.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnboundLib;
using UnityEngine;

namespace TordeMex.Elements
{
    /// <summary>Damage / wall / touch triggers, and the Rift detonation.</summary>
    public static class ElementHits
    {
        /// <summary>
        /// Tuning values. Many are multiplied at their point of use by ElementRegistry.Power for
        /// the matching element, so they are base values, not final ones.
        /// </summary>
        public const float BurnDpsPerCopy = 7f;
        public const float BurnSeconds = 3f;
        public const float MissPatchRadius = 1.4f;
        public const float MissPatchSeconds = 3f;
        public const float TrailSeconds = 3f;
        public const float ArcRange = 7f;
        public const float ArcDamageFraction = 0.35f;
        public const float StunSeconds = 0.3f;
        public const float StunCooldown = 1.2f;
        public const float SlipSeconds = 2.5f;
        public const float SlipGrip = 0.08f;
        public const float LagDelay = 0.2f;
        public const float LagSeconds = 2f;
        public const float VenomDpsPerStack = 2f;
        public const float PoisonSeconds = 5f;
        public const float VenomBurstRadius = 5f;
        public const float CorrodeMultiplier = 1.5f;
        public const float CorrodeSeconds = 4f;
        private const float PatchSpacingSeconds = 0.06f; // minimum gap between splats from one bullet
        public const float ShatterBonus = 0.3f;
        public const int OverchargeHits = 5;
        public const float OverchargeStun = 1f;
        public const float OverchargeDamage = 20f;
        public const float RiftRange = 15f;
        public const float RiftDamageFraction = 0.3f;

        public static float BurnDps(Player owner)
        {
            // The Pyromaniac card multiplies burn by 1.5, the same value as CorrodeMultiplier.
            float pyromaniacMultiplier = Challenges.ChallengeList.HasCard(owner, "Pyromaniac")
                ? CorrodeMultiplier
                : 1f;

            // Example: 2 Fire Rounds copies, fire power 1 and no Pyromaniac give 7 * 2 * 1 * 1 =
            // 14 damage per second, which ElementStatus deals as 3.5 per 0.25 s tick.
            return BurnDpsPerCopy * Mathf.Max(1, ElementRegistry.Copies(owner, "Fire Rounds")) // may burn with zero copies
                 * ElementRegistry.Power(owner, Element.Fire)
                 * pyromaniacMultiplier;
        }

        /// <summary>
        /// Early-out test for OnBulletHit: it is true if the shooter holds at least one copy of any
        /// of the ten listed element cards.
        /// </summary>
        private static bool HasAny(Player p)
        {
            return ElementRegistry.Copies(p, "Fire Rounds") + ElementRegistry.Copies(p, "Fire Trail")
                 + ElementRegistry.Copies(p, "Arc Rounds") + ElementRegistry.Copies(p, "Overcharge")
                 + ElementRegistry.Copies(p, "Frost Rounds") + ElementRegistry.Copies(p, "Brain Freeze")
                 + ElementRegistry.Copies(p, "Venom Rounds") + ElementRegistry.Copies(p, "Corrosion")
                 + ElementRegistry.Copies(p, "Shatter") + ElementRegistry.Copies(p, "Rift Rounds") > 0;
        }

        // Wall impact: a fire splat, and Rift Rounds' detonation on the nearest enemy (once per bullet).
        private static void OnWallHit(ProjectileHit bullet, HitInfo hit)
        {
            // The fire splat comes before the rift check, so a Fire Rounds wall hit still leaves
            // fire even when the method returns early below.
            LeaveFire(bullet, hit);

            Player shooter = bullet.ownPlayer;
            int rifts = ElementRegistry.Copies(shooter, "Rift Rounds");
            // HashSet.Add returns false for an instance ID already present, so each bullet
            // detonates a rift at most once.
            if (rifts == 0 || !riftedBullets.Add(bullet.GetInstanceID()))
            {
                return;
            }
            // The set is bounded by clearing it once it passes 500 IDs. After a clear, any ID
            // counts as new again.
            if (riftedBullets.Count > 500)
            {
                riftedBullets.Clear();
            }

            float power = ElementRegistry.Power(shooter, Element.Void);
            // Picks the nearest living enemy within RiftRange scaled by void power, measured from
            // the impact point. For example, power 1.2 gives a reach of 18 units.
            Player target = PlayerManager.instance.players
                .Where(p => p != null && !p.data.dead && p.teamID != shooter.teamID
                            && Vector2.Distance(p.transform.position, hit.point) <= RiftRange * power)
                .OrderBy(p => Vector2.Distance(p.transform.position, hit.point))
                .FirstOrDefault();
            // No enemy is in reach, so no RPC is sent and nothing happens.
            if (target == null)
            {
                return;
            }

            // The multiplier floor of 0.01 keeps a zero or negative damage multiplier from wiping
            // out the damage. Example: damage 55, multiplier 1, one rift copy and power 1 give 55
            // * 0.3 = 16.5.
            float damage = bullet.damage * Mathf.Max(0.01f, bullet.dealDamageMultiplierr) * RiftDamageFraction * rifts * power;
            NetworkingManager.RPC(typeof(ElementHits), nameof(RPC_Rift),
                shooter.playerID, target.playerID, hit.point.x, hit.point.y, damage);
        }

        [UnboundLib.Networking.UnboundRPC]
        public static void RPC_Rift(int shooterId, int targetId, float x, float y, float damage)
        {
            // Players are looked up again by ID on each client. If either one is gone, the rift is
            // dropped on that client.
            Player shooter = Find(shooterId);
            Player target = Find(targetId);
            if (shooter == null || target == null)
            {
                return;
            }

            RiftShard.Spawn(new Vector3(x, y, 0f), target);
            ElementDamage.Deal(target, damage, shooter);
        }

        // Player hit, on the shooter's machine.
        internal static void OnBulletHit(ProjectileHit bullet, HitInfo hit)
        {
            // Only the shooter's own view continues past this point, so a hit is processed and
            // broadcast exactly once rather than once per client.
            Player shooter = bullet.ownPlayer;
            if (shooter == null || shooter.data == null || shooter.data.view == null || !shooter.data.view.IsMine)
            {
                return;
            }
            if (!HasAny(shooter))
            {
                return;
            }

            // The struck collider may be a child of the player, so the Player is searched for
            // upward. A null transform counts as a wall hit.
            Player target = hit.transform != null ? hit.transform.GetComponentInParent<Player>() : null;
            if (target != null)
            {
                // Teammates and players already dead get no element effects. Such a hit also does
                // not fall through to the wall branch.
                if (target.teamID == shooter.teamID || target.data.dead)
                {
                    return;
                }

                int arc = ElementRegistry.Copies(shooter, "Arc Rounds");
                int[] jumps = new int[0];
                if (arc > 0)
                {
                    float power = ElementRegistry.Power(shooter, Element.Lightning);
                    float range = ArcRange * power;
                    // Arc targets are chosen here on the shooter's machine and sent as player IDs,
                    // so every client chains to the same victims. The jump count is the number of
                    // Arc copies, plus one at lightning power of 1.5 or more, plus one with
                    // Overload. For example, 2 copies, power 1.5 and Overload allow up to 4 jumps,
                    // nearest first.
                    jumps = PlayerManager.instance.players
                        .Where(p => p != target && p.teamID != shooter.teamID && !p.data.dead
                                    && Vector2.Distance(p.transform.position, target.transform.position) <= range)
                        .OrderBy(p => Vector2.Distance(p.transform.position, target.transform.position))
                        .Take(arc
                            + (power >= CorrodeMultiplier ? 1 : 0)
                            + (Challenges.ChallengeList.HasCard(shooter, "Overload") ? 1 : 0))
                        .Select(p => p.playerID)
                        .ToArray();
                }

                // The effective bullet damage travels in the RPC so that receivers do not need the
                // bullet object.
                float bulletDamage = bullet.damage * Mathf.Max(0.01f, bullet.dealDamageMultiplierr);
                NetworkingManager.RPC(typeof(ElementHits), nameof(RPC_PlayerHit),
                    shooter.playerID, target.playerID, bulletDamage, jumps);
                return;
            }

            // Only impacts that hit no player reach the wall logic.
            OnWallHit(bullet, hit);
        }

        // Wall hit from a bounce.
        internal static void OnBulletBounce(ProjectileHit bullet, HitInfo hit)
        {
            // BounceHitPatch may find no ProjectileHit near the reflect component, so null is
            // possible here.
            if (bullet == null)
            {
                return;
            }
            Player shooter = bullet.ownPlayer;
            if (shooter == null || shooter.data == null || shooter.data.view == null || !shooter.data.view.IsMine)
            {
                return;
            }
            if (hit.transform != null && hit.transform.GetComponentInParent<Player>() != null)
            {
                return; // the bounce struck a player (damage already routed through OnBulletHit)
            }
            OnWallHit(bullet, hit);
        }

        // Every Fire Rounds wall impact leaves a splat, spaced apart per bullet.
        private static void LeaveFire(ProjectileHit bullet, HitInfo hit)
        {
            // Returns when the shooter has no Fire Rounds copies, so no fire splat is left.
            Player shooter = bullet.ownPlayer;
            if (ElementRegistry.Copies(shooter, "Fire Rounds") == 0)
            {
                return;
            }
            int id = bullet.GetInstanceID();
            // Per-bullet throttle: a second wall hit from the same bullet within 0.06 s of its
            // last splat is ignored.
            if (lastPatch.TryGetValue(id, out float last) && Time.time - last < PatchSpacingSeconds)
            {
                return;
            }
            lastPatch[id] = Time.time;
            // Same bounded-size rule as riftedBullets. Clearing the map forgets all throttles at
            // once.
            if (lastPatch.Count > 500)
            {
                lastPatch.Clear();
            }

            // A near-zero normal is replaced by straight up so that normalizing cannot produce
            // garbage. The point is then pushed 0.05 units off the surface along the normal.
            Vector2 normal = hit.normal.sqrMagnitude > 0.01f ? hit.normal.normalized : Vector2.up;
            Vector2 at = hit.point + normal * 0.05f;
            NetworkingManager.RPC(typeof(ElementHits), nameof(RPC_Miss), shooter.playerID, at.x, at.y, normal.x, normal.y);
        }

        /// <summary>
        /// Linear search by playerID. It returns null when no current player has that ID, and every
        /// RPC handler checks for that.
        /// </summary>
        private static Player Find(int id)
        {
            foreach (Player p in PlayerManager.instance.players)
            {
                if (p.playerID == id)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>Synced: apply the status package and draw the arc.</summary>
        [UnboundLib.Networking.UnboundRPC]
        public static void RPC_PlayerHit(int shooterId, int targetId, float bulletDamage, int[] arcIds)
        {
            Player shooter = Find(shooterId);
            Player target = Find(targetId);
            if (shooter == null || target == null)
            {
                return;
            }
            // Creates the status component on first contact, so that every client has one for this
            // target.
            ElementStatus status = ElementStatus.For(target); // find-or-add

            int shatter = ElementRegistry.Copies(shooter, "Shatter");
            // Shatter reads the chill left by earlier hits. Frost and Brain Freeze from this same
            // hit are applied further down, so a first frost hit cannot shatter itself.
            if (shatter > 0 && status.Chilled)
            {
                // Example: bullet damage 40, one Shatter copy and ice power 1 give 40 * 0.3 = 12
                // extra damage.
                ElementDamage.Deal(target, bulletDamage * ShatterBonus * shatter
                    * ElementRegistry.Power(shooter, Element.Ice), shooter);
                FireBurst.Spawn(target.transform.position, 1.6f, new Color(0.7f, 0.92f, 1f));
            }

            if (ElementRegistry.Copies(shooter, "Arc Rounds")
                + ElementRegistry.Copies(shooter, "Overcharge") > 0)
            {
                // Any hit with Arc Rounds or Overcharge counts one toward the Overload challenge,
                // whether or not an arc jumped.
                Challenges.ChallengeTracker.Report(shooter, Challenges.ChallengeId.Overload, 1);
            }

            int burn = ElementRegistry.Copies(shooter, "Fire Rounds");
            if (burn > 0)
            {
                // Burn duration scales with fire power, and Ignite keeps the larger rate if the
                // target is already burning.
                status.Ignite(shooter, BurnDps(shooter), BurnSeconds * ElementRegistry.Power(shooter, Element.Fire));
            }
            if (ElementRegistry.Copies(shooter, "Fire Trail") > 0)
            {
                // Fire Trail without Fire Rounds still ignites, at half the BurnDps rate for the
                // flat 3 s. ElementStatus only drops trail patches while the target is burning, so
                // this ignition is what lets the trail appear at all.
                if (burn == 0)
                {
                    status.Ignite(shooter, BurnDps(shooter) * 0.5f, BurnSeconds);
                }
                // Trail time is 3 s per Fire Trail copy. Fire power is stored for the size of the
                // patches.
                status.SetTrail(shooter, TrailSeconds * ElementRegistry.Copies(shooter, "Fire Trail"),
                    ElementRegistry.Power(shooter, Element.Fire));
            }

            if (arcIds != null && arcIds.Length > 0)
            {
                // Every jump deals the same damage; it does not fall off along the chain. Example:
                // 40 bullet damage at lightning power 1 deals 14 to each victim.
                float damage = bulletDamage * ArcDamageFraction * ElementRegistry.Power(shooter, Element.Lightning);
                Vector3 from = target.transform.position;
                foreach (int id in arcIds)
                {
                    Player victim = Find(id);
                    if (victim == null)
                    {
                        // A victim who left between send and receive is skipped, and the chain
                        // continues from the previous body.
                        continue;
                    }
                    Bolt.Draw(from, victim.transform.position);
                    ElementDamage.Deal(victim, damage, shooter);
                    from = victim.transform.position; // chain jumps hop from the last body struck
                }
            }

            int overchargeCopies = ElementRegistry.Copies(shooter, "Overcharge");
            if (overchargeCopies > 0)
            {
                // The Overcharge count is kept per shooter and target pair, so hits on different
                // targets build separate counters.
                string key = shooterId + ":" + targetId;
                overcharge.TryGetValue(key, out int hits);
                hits++;
                // Needs 5 hits, or 4 with Overload. The counter resets to zero when it fires and
                // otherwise keeps counting across hits.
                int needed = OverchargeHits - (Challenges.ChallengeList.HasCard(shooter, "Overload") ? 1 : 0);
                if (hits >= needed)
                {
                    hits = 0;
                    float power = ElementRegistry.Power(shooter, Element.Lightning);
                    // Stun grows by 25% per extra copy. Example: 2 copies at power 1 give 1 * 1.25
                    // = 1.25 s of stun and 20 damage.
                    target.data.stunHandler.AddStun(OverchargeStun * (1f + 0.25f * (overchargeCopies - 1)) * power);
                    ElementDamage.Deal(target, OverchargeDamage * power, shooter);
                    Vector3 at = target.transform.position;
                    for (int i = 0; i < 3; i++)
                    {
                        // Draws three bolts from random points 2.5 units above the target down to
                        // just below it.
                        Bolt.Draw(at + new Vector3(Random.Range(-1f, 1f), 2.5f, 0f), at + Vector3.down * 0.3f);
                    }
                    MomentBanner.Show("OVERCHARGED!", shooter, new Color(0.6f, 0.9f, 1f));
                }
                overcharge[key] = hits;
            }

            float ice = ElementRegistry.Power(shooter, Element.Ice);
            // Cold Blooded raises chill durations by 1.5x. The raw ice power is still used for
            // grip and lag delay.
            float icePower = ice * (Challenges.ChallengeList.HasCard(shooter, "Cold Blooded") ? CorrodeMultiplier : 1f);

            int frost = ElementRegistry.Copies(shooter, "Frost Rounds");
            if (frost > 0)
            {
                // Higher ice power lowers grip, which makes the slide stronger. Example: 2 Frost
                // copies at ice power 1 without Cold Blooded give grip 0.08 for (2.5 + 1) * 1 =
                // 3.5 s.
                status.Slip(SlipGrip / ice, (SlipSeconds + (frost - 1)) * icePower);
            }

            int freeze = ElementRegistry.Copies(shooter, "Brain Freeze");
            if (freeze > 0)
            {
                // Delay is 0.2 s plus 0.1 s per extra copy, times ice power, capped at 0.6 s.
                // Example: 3 copies at power 1 give 0.4 s, while 6 copies would give 0.7 s and be
                // capped at 0.6 s.
                status.Lag(Mathf.Min(0.6f, (LagDelay + 0.1f * (freeze - 1)) * ice),
                    LagSeconds * icePower);
            }

            float venom = ElementRegistry.Power(shooter, Element.Poison);
            int venoms = ElementRegistry.Copies(shooter, "Venom Rounds");
            // Venom damage is 2 per stack per copy, scaled by poison power. AddVenom returns true
            // only on the hit that first fills the stacks, so the burst fires once per venom run.
            if (venoms > 0 && status.AddVenom(shooter, VenomDpsPerStack * venoms * venom,
                PoisonSeconds * venom))
            {
                VenomBurst(shooter, target, VenomDpsPerStack * venoms * venom, PoisonSeconds * venom);
            }
            int corrosion = ElementRegistry.Copies(shooter, "Corrosion");
            if (corrosion > 0)
            {
                // The multiplier starts at 1.5 and adds 0.25 per extra copy, scaled by poison
                // power, up to a cap of 3. Example: 3 copies at power 1 give 1.5 + 0.5 = 2.0, so
                // reload time and block cooldown are doubled for 4 s.
                status.Corrode(Mathf.Min(3f, CorrodeMultiplier + 0.25f * (corrosion - 1) * venom),
                    CorrodeSeconds * venom);
            }
        }

        /// <summary>
        /// Spawns the cloud visual and adds 2 venom stacks to every other living enemy of the
        /// shooter inside the radius. The original target is left out because it already has full
        /// stacks.
        /// </summary>
        private static void VenomBurst(Player shooter, Player target, float dpsPerStack, float seconds)
        {
            Vector3 at = target.transform.position;
            float radius = VenomBurstRadius * ElementRegistry.Power(shooter, Element.Poison);
            VenomCloud.Spawn(at, radius);
            foreach (Player victim in PlayerManager.instance.players)
            {
                if (victim == null || victim == target || victim.data.dead || victim.teamID == shooter.teamID
                    || Vector2.Distance(victim.transform.position, at) > radius)
                {
                    continue;
                }
                // The return value of AddVenom is ignored here, so a victim filled by the cloud
                // does not set off a burst of its own.
                ElementStatus.For(victim).AddVenom(shooter, dpsPerStack, seconds, 2); // +2 stacks from the cloud
            }
        }

        /// <summary>Synced: a Fire Rounds bullet hit a wall - leave a fire splat.</summary>
        [UnboundLib.Networking.UnboundRPC]
        public static void RPC_Miss(int shooterId, float x, float y, float nx, float ny)
        {
            Player shooter = Find(shooterId);
            if (shooter == null)
            {
                return;
            }
            // Radius and the second size value both scale with fire power. Duration stays at
            // MissPatchSeconds.
            float power = ElementRegistry.Power(shooter, Element.Fire);
            FirePatch.Spawn(shooter, new Vector3(x, y, 0f), new Vector2(nx, ny),
                MissPatchRadius * power, 3f * power,
                MissPatchSeconds, null);
        }

        /// <summary>
        /// Called between points. It clears per-point element state here and in the other element
        /// systems.
        /// </summary>
        public static void ResetForPoint()
        {
            lastStun.Clear();
            overcharge.Clear();
            StoneSkin.ClearAll();
            Hollow.ClearAll();
            FirePatch.ClearAll();
            EarthPlatform.ClearAll();
            MapPieces.RestoreAll();
            VoidCaster.RestoreAll();
            AirThrower.ClearAll();
            ElementStatus.ClearAll();
        }

        private static readonly Dictionary<Player, float> lastStun = new Dictionary<Player, float>();
        private static readonly Dictionary<int, float> lastPatch = new Dictionary<int, float>();
        private static readonly Dictionary<string, int> overcharge = new Dictionary<string, int>();
        private static readonly HashSet<int> riftedBullets = new HashSet<int>();
    }

    /// <summary>Every projectile impact, player or wall, goes to the element triggers.</summary>
    [HarmonyPatch(typeof(ProjectileHit), "Hit")]
    internal static class ProjectileHitPatch
    {
        /// <summary>
        /// The try/catch stops an exception in the element code from propagating out of the patched
        /// Hit method. It logs only the message.
        /// </summary>
        private static void Postfix(ProjectileHit __instance, HitInfo __0)
        {
            try
            {
                ElementHits.OnBulletHit(__instance, __0);
            }
            catch (System.Exception e)
            {
                EpicGamerPlugin.Log("Element hit failed: " + e.Message);
            }
        }
    }

    /// <summary>Wall bounces get their element handling here (ProjectileHit sits on the same
    /// object or one of its relatives).</summary>
    [HarmonyPatch(typeof(RayHitReflect), "DoHitEffect")]
    internal static class BounceHitPatch
    {
        /// <summary>
        /// Looks for the ProjectileHit in the parents first, then in the children. If neither has
        /// one, null is passed on and OnBulletHit returns.
        /// </summary>
        private static void Postfix(RayHitReflect __instance, HitInfo __0)
        {
            try
            {
                ElementHits.OnBulletBounce(
                    __instance.GetComponentInParent<ProjectileHit>() ?? __instance.GetComponentInChildren<ProjectileHit>(),
                    __0);
            }
            catch (System.Exception e)
            {
                EpicGamerPlugin.Log("Element bounce failed: " + e.Message);
            }
        }
    }

    /// <summary>Per-player element state + the burn/poison ticks and feedback. Tick damage is applied
    /// only on the player's own machine, so host + client never both hit.</summary>
    public class ElementStatus : MonoBehaviour
    {
        /// <summary>
        /// One DoT tick every 0.25 s. Damage per tick is the rate times this value.
        /// </summary>
        private const float TickSeconds = 0.25f;

        private Player player;
        private CharacterData data;

        private float burnUntil, burnDps;
        private Player burnSource;
        private float trailUntil, nextTrail;
        private Player trailOwner;
        private float trailPower = 1f;

        private float poisonUntil, poisonDps;
        private Player poisonSource;
        public const int MaxVenomStacks = 5;
        private int venomStacks;
        /// <summary>
        /// Without this flag, every hit at full stacks would burst again.
        /// </summary>
        private bool venomBurst; // burst once on full stacks, re-armed when the venom runs out

        private float corrodeUntil, reloadDelta, blockDelta;

        private float slipUntil, grip = 1f; // 1f = untouched, lower = slipperier
        private float lagUntil, lagSeconds;

        private Vector2 lastVel;
        private bool hasLastVel;

        private float nextTick;

        public static ElementStatus For(Player p)
        {
            // Reuses an existing component. The player and data references are set only when the
            // component is added here.
            ElementStatus status = p.GetComponent<ElementStatus>();
            if (status == null)
            {
                status = p.gameObject.AddComponent<ElementStatus>();
                status.player = p;
                status.data = p.data;
            }
            return status;
        }

        public static void ClearAll()
        {
            // Unity scene search, so it reaches every live status, including those on players who
            // have since died.
            foreach (ElementStatus s in Object.FindObjectsOfType<ElementStatus>())
            {
                s.ClearEffects();
            }
        }

        public void Ignite(Player source, float dps, float seconds)
        {
            burnSource = source;
            // An expired burn counts as rate 0, so a weaker new ignite replaces it. A still-active
            // burn keeps the higher of the old and new rates.
            burnDps = Mathf.Max(burnDps * (Time.time < burnUntil ? 1f : 0f), dps); // refresh keeps the bigger DoT
            // Duration only ever extends. A shorter re-ignite never cuts an existing burn short.
            burnUntil = Mathf.Max(burnUntil, Time.time + seconds);
        }

        public void SetTrail(Player owner, float seconds, float power)
        {
            trailOwner = owner;
            trailPower = power;
            trailUntil = Mathf.Max(trailUntil, Time.time + seconds);
        }

        // A re-hit refreshes the timer and keeps the higher rate.
        public void Poison(Player source, float dps, float seconds)
        {
            poisonSource = source;
            // Same refresh rule as Ignite: an expired poison is treated as rate zero.
            poisonDps = Mathf.Max(Time.time < poisonUntil ? poisonDps : 0f, dps);
            poisonUntil = Mathf.Max(poisonUntil, Time.time + seconds);
        }

        /// <summary>
        /// Stacks left over from an expired venom read as 0.
        /// </summary>
        public int VenomStacks => Time.time < poisonUntil ? venomStacks : 0;

        /// <summary>Adds venom stacks; the damage rate is the per-stack rate times the stacks.
        /// A venom that had run out starts a fresh set. Returns true the first time the stacks
        /// reach the maximum.</summary>
        public bool AddVenom(Player source, float dpsPerStack, float seconds, int stacks = 1)
        {
            // When the venom has run out, the count and the burst flag start fresh. This is what
            // re-arms the burst.
            if (Time.time >= poisonUntil)
            {
                venomStacks = 0;
                venomBurst = false;
            }
            venomStacks = Mathf.Min(MaxVenomStacks, venomStacks + stacks);
            poisonSource = source;
            // The rate is recomputed from the current stacks, not added to. Example: 2 per stack
            // at 4 stacks becomes 10 at 5 stacks.
            poisonDps = dpsPerStack * venomStacks;
            poisonUntil = Mathf.Max(poisonUntil, Time.time + seconds);
            if (venomStacks >= MaxVenomStacks && !venomBurst)
            {
                venomBurst = true;
                return true; // the caller fires the one-shot burst
            }
            return false;
        }

        public void Corrode(float multiplier, float seconds)
        {
            // The ammo component is looked up on each call. A gun without GunAmmo still gets the
            // block penalty.
            GunAmmo ammo = data.weaponHandler.gun.GetComponentInChildren<GunAmmo>();
            if (Time.time >= corrodeUntil)
            {
                // A corrosion that ran out before Update restored it is restored first, so its
                // delta is not lost.
                if (corrodeUntil > 0f)
                {
                    EndCorrode();
                }
                if (ammo != null)
                {
                    // The delta is stored so that EndCorrode subtracts exactly what was added,
                    // even if other code changes the multiplier in between. Example: reload
                    // multiplier 1.0 and multiplier 1.5 give a delta of 0.5, for 1.5 in total.
                    reloadDelta = ammo.reloadTimeMultiplier * (multiplier - 1f);
                    ammo.reloadTimeMultiplier += reloadDelta;
                }
                blockDelta = data.block.cdMultiplier * (multiplier - 1f);
                data.block.cdMultiplier += blockDelta;
            }
            // A re-hit while corrosion is active only extends the time. The penalty is not stacked
            // a second time.
            corrodeUntil = Mathf.Max(corrodeUntil, Time.time + seconds);
        }

        public void Slip(float newGrip, float seconds)
        {
            grip = Time.time < slipUntil ? Mathf.Min(grip, newGrip) : newGrip; // the slipperier touch wins overlaps
            slipUntil = Mathf.Max(slipUntil, Time.time + seconds);
            // Chill tracking uses the latest slip or lag end time, for RecentlyChilled.
            chillEndsAt = Mathf.Max(chillEndsAt, slipUntil);
        }

        /// <summary>
        /// Reports true for one tick past the end of the chill, as a short grace window.
        /// </summary>
        public bool RecentlyChilled => Time.time <= chillEndsAt + TickSeconds;

        // With Plague Doctor, an active venom blocks healing.
        public bool HealBlocked =>
            Time.time < poisonUntil && poisonSource != null
            && Challenges.ChallengeList.HasCard(poisonSource, "Plague Doctor");

        public void Lag(float delay, float seconds)
        {
            // An active lag keeps the longer delay. An expired one takes the new delay outright.
            lagSeconds = Time.time < lagUntil ? Mathf.Max(lagSeconds, delay) : delay; // the longer lag wins overlaps
            lagUntil = Mathf.Max(lagUntil, Time.time + seconds);
            chillEndsAt = Mathf.Max(chillEndsAt, lagUntil);
        }

        public bool Lagged => Time.time < lagUntil;

        public bool Chilled => Time.time < slipUntil || Time.time < lagUntil;

        public float LagSeconds => lagSeconds;

        private float chillEndsAt;

        private void Update()
        {
            // Player stays null if the component was added some way other than For. In that case
            // it does nothing.
            if (player == null)
            {
                return;
            }
            if (data.dead)
            {
                // Death wipes all effects, which also reverses corrosion and hides the auras.
                ClearEffects();
                return;
            }

            float now = Time.time;
            bool mine = data.view != null && data.view.IsMine;

            // These snapshots expose sources only while their effect is active, and they are
            // refreshed every frame before any ticking.
            SnapBurnSource = now < burnUntil ? burnSource : null;
            SnapPoisonSource = now < poisonUntil ? poisonSource : null;
            SnapVenomStacks = VenomStacks;
            // The per-stack rate is recovered by dividing the total poison rate by the raw stack
            // count. Zero stacks give 0 and avoid a division by zero.
            SnapVenomDpsPerStack = venomStacks > 0 ? poisonDps / venomStacks : 0f;

            if (now >= nextTick)
            {
                nextTick = now + TickSeconds;
                // Damage is dealt only where this player's view is local. Every client runs
                // Update, so without this check the damage would be applied once per client.
                if (mine && now < burnUntil)
                {
                    ElementDamage.Deal(player, burnDps * TickSeconds, burnSource);
                }
                if (mine && now < poisonUntil)
                {
                    ElementDamage.Deal(player, poisonDps * TickSeconds, poisonSource);
                }

                // Only DoTs from an enemy team count toward the challenges.
                bool burnHit = now < burnUntil && burnSource != null && burnSource.teamID != player.teamID;
                bool poisonHit = now < poisonUntil && poisonSource != null && poisonSource.teamID != player.teamID;
                if (burnHit)
                {
                    // Challenge time is added every tick while an enemy's DoT is active, whether
                    // or not this machine owns the view.
                    Challenges.ChallengeTracker.ReportTime(burnSource, Challenges.ChallengeId.Pyromaniac, TickSeconds);
                }
                if (poisonHit)
                {
                    Challenges.ChallengeTracker.ReportTime(poisonSource, Challenges.ChallengeId.PlagueDoctor, TickSeconds);
                }
            }

            // Trail patches drop every 0.25 s, 0.9 units below the player, only while both the
            // burn and the trail are running.
            if (now < burnUntil && now < trailUntil && now >= nextTrail && trailOwner != null)
            {
                nextTrail = now + TickSeconds;
                FirePatch.Spawn(trailOwner, player.transform.position + Vector3.down * 0.9f,
                    1.1f * trailPower, 1.5f * trailPower, 0.6f, player);
            }
            // Corrosion is reversed once it expires. Resetting corrodeUntil to 0 inside EndCorrode
            // stops this from repeating.
            if (corrodeUntil > 0f && now >= corrodeUntil)
            {
                EndCorrode();
            }

            UpdateAura(Element.Fire, now < burnUntil, 1.6f);
            // The poison aura also shows during corrosion, and it grows 0.15 per venom stack. Five
            // stacks give size 2.05.
            UpdateAura(Element.Poison, now < poisonUntil || now < corrodeUntil, 1.3f + 0.15f * VenomStacks);
            UpdateAura(Element.Ice, now < slipUntil || now < lagUntil, 1.4f);
        }

        // LateUpdate comes after every Update - damping last, with nothing overwriting it after.
        private void LateUpdate()
        {
            // Velocity is changed only on the owning machine, where the movement simulation runs.
            if (player == null || data.dead || data.view == null || !data.view.IsMine)
            {
                return;
            }

            // Reads the private velocity field through the Harmony field reference below.
            Vector2 vel = Velocity(data.playerVel);
            if (Time.time < slipUntil && hasLastVel && data.isGrounded)
            {
                // Ground only: the horizontal speed keeps most of last frame's, so the player slides.
                vel.x = Mathf.Lerp(lastVel.x, vel.x, grip);
                Velocity(data.playerVel) = vel;
            }
            // Last velocity is stored every frame, even when no slip is active, so a new slip
            // blends from real motion.
            lastVel = vel;
            hasLastVel = true;
        }

        private void EndCorrode()
        {
            GunAmmo ammo = data.weaponHandler.gun.GetComponentInChildren<GunAmmo>();
            if (ammo != null)
            {
                ammo.reloadTimeMultiplier -= reloadDelta;
            }
            data.block.cdMultiplier -= blockDelta;
            // The deltas are zeroed so that a second call cannot subtract again.
            reloadDelta = blockDelta = 0f;
            corrodeUntil = 0f;
        }

        public void ClearEffects()
        {
            // Timers are zeroed rather than components removed. Corrosion is reversed only if it
            // was active.
            burnUntil = poisonUntil = slipUntil = lagUntil = trailUntil = 0f;
            venomStacks = 0;
            venomBurst = false;
            if (corrodeUntil > 0f)
            {
                EndCorrode();
            }
            foreach (SpriteRenderer aura in auras.Values)
            {
                if (aura != null)
                {
                    aura.enabled = false;
                }
            }
        }

        private void OnDestroy()
        {
            // If the component dies with corrosion active, the gun and block multipliers are
            // restored. The data check covers a component that was never set up through For.
            if (corrodeUntil > 0f && data != null)
            {
                EndCorrode();
            }
            foreach (SpriteRenderer aura in auras.Values)
            {
                if (aura != null)
                {
                    Object.Destroy(aura.gameObject);
                }
            }
        }

        private void UpdateAura(Element element, bool on, float size)
        {
            // Auras are created lazily and only when first turned on, so an element that never
            // applies never allocates a sprite.
            if (!auras.TryGetValue(element, out SpriteRenderer aura) || aura == null)
            {
                if (!on)
                {
                    return;
                }
                GameObject go = new GameObject("Aura" + element);
                go.transform.SetParent(transform, false);
                aura = go.AddComponent<SpriteRenderer>();
                aura.sprite = Art.ArtSprites.SoftCircle;
                aura.sortingOrder = 50;
                auras[element] = aura;
            }
            aura.enabled = on;
            if (!on)
            {
                return;
            }

            float t = Time.time;
            // Fire flickers with Perlin noise between 0.75 and 1. Poison and ice pulse as sine
            // waves between 0.6 and 1, poison at 3 and ice at 6 radians per second.
            float pulse = element == Element.Fire
                ? 0.75f + 0.25f * Mathf.PerlinNoise(t * 9f, 0f)
                : 0.8f + 0.2f * Mathf.Sin(t * (element == Element.Poison ? 3f : 6f));
            Color c = ElementRegistry.ColorOf(element);
            c.a = 0.55f * pulse;
            aura.color = c;
            float s = size * (0.9f + 0.15f * pulse);
            // The fire aura is stretched 1.25x taller and lifted 0.25 units.
            aura.transform.localScale = new Vector3(s, element == Element.Fire ? s * 1.25f : s, 1f);
            aura.transform.localPosition = element == Element.Fire
                ? new Vector3(0f, 0.25f, 0f)
                : Vector3.zero;
        }

        /// <summary>
        /// Harmony reference to the private velocity field of PlayerVelocity, used for both reading
        /// and writing.
        /// </summary>
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> Velocity =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");

        private readonly Dictionary<Element, SpriteRenderer> auras = new Dictionary<Element, SpriteRenderer>();

        // Status snapshot taken at the start of each Update, for other triggers to read.
        public Player SnapBurnSource { get; private set; }
        public Player SnapPoisonSource { get; private set; }
        public int SnapVenomStacks { get; private set; }
        public float SnapVenomDpsPerStack { get; private set; }
    }

    /// <summary>Lag delays the player's input: buffer the raw input while Lagged and feed the
    /// movement code the newest sample that is at least LagSeconds old. Outside Lag the buffer
    /// is cleared.</summary>
    [HarmonyPatch(typeof(GeneralInput), "Update")]
    internal static class InputLagPatch
    {
        /// <summary>
        /// One recorded sample of the input fields that the postfix replaces.
        /// </summary>
        private struct Frame
        {
            public float Time;
            public Vector3 Direction;
            public Vector3 Aim;
            public bool JumpPressed;
            public bool JumpHeld;
            public bool ShootPressed;
            public bool ShootHeld;
            public bool ShootReleased;
            public bool ShieldPressed;
        }

        /// <summary>
        /// One queue per GeneralInput, so each player has its own delay buffer.
        /// </summary>
        private static readonly Dictionary<GeneralInput, Queue<Frame>> buffers = new Dictionary<GeneralInput, Queue<Frame>>();

        private static void Postfix(GeneralInput __instance)
        {
            ElementStatus status = __instance.GetComponentInParent<ElementStatus>();
            buffers.TryGetValue(__instance, out Queue<Frame> queue);

            // While not lagged, the buffer is emptied so that stale frames cannot replay when lag
            // starts again.
            if (status == null || !status.Lagged)
            {
                queue?.Clear();
                return;
            }
            if (queue == null)
            {
                buffers[__instance] = queue = new Queue<Frame>();
            }

            float now = Time.time;
            // Records this frame's raw input after the original Update has computed it.
            queue.Enqueue(new Frame
            {
                Time = now,
                Direction = __instance.direction,
                Aim = __instance.aimDirection,
                JumpPressed = __instance.jumpWasPressed,
                JumpHeld = __instance.jumpIsPressed,
                ShootPressed = __instance.shootWasPressed,
                ShootHeld = __instance.shootIsPressed,
                ShootReleased = __instance.shootWasReleased,
                ShieldPressed = __instance.shieldWasPressed
            });

            // The newest frame at least LagSeconds old is what movement sees now.
            Frame current = default;
            bool found = false;
            // Drains every frame that is old enough and keeps only the newest of them. Example: at
            // lag 0.4 s and time 10.0, frames up to 9.6 are removed and the one nearest 9.6 is
            // applied.
            while (queue.Count > 0 && now - queue.Peek().Time >= status.LagSeconds)
            {
                current = queue.Dequeue();
                found = true;
            }

            // Until a delayed frame is due, direction is zero and every button reads released;
            // the aim keeps its raw value.
            __instance.direction = found ? current.Direction : Vector3.zero;
            if (found)
            {
                __instance.aimDirection = current.Aim;
            }
            __instance.jumpWasPressed = found && current.JumpPressed;
            __instance.jumpIsPressed = found && current.JumpHeld;
            __instance.shootWasPressed = found && current.ShootPressed;
            __instance.shootIsPressed = found && current.ShootHeld;
            __instance.shootWasReleased = found && current.ShootReleased;
            __instance.shieldWasPressed = found && current.ShieldPressed;
        }
    }

    /// <summary>Healing is refused while the player's heal is blocked by venom.</summary>
    [HarmonyPatch(typeof(HealthHandler), "Heal")]
    internal static class PoisonHealBlockPatch
    {
        /// <summary>
        /// Returning false from a Harmony prefix skips the original Heal. The status is looked up
        /// on the same object first, then in the parents.
        /// </summary>
        private static bool Prefix(HealthHandler __instance)
        {
            ElementStatus status = __instance.GetComponent<ElementStatus>()
                ?? __instance.GetComponentInParent<ElementStatus>();
            return status == null || !status.HealBlocked;
        }
    }
}
