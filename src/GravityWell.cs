/*
 * Casts a pinning zone at the cursor. Cast works out the radius and duration from the stack count,
 * scales both by the caster's gravity power and the radius also by a reward multiplier, and sends
 * them to every client. On each client, RPC_Well finds the caster, plays a short flash of falling
 * streaks, and adds or refreshes a GravityPin on each opponent inside. The pin sits on the target:
 * it cuts movement speed once, forces a fall while airborne on the owning client, slams a target
 * caught in the air when they land, and draws a ring overhead each frame. It removes itself on
 * death, on expiry or through ClearAll, restoring the speed in OnDestroy, and a Harmony prefix
 * blocks jumping while it exists.
 */
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using TordeMex.Challenges;
using TordeMex.Elements;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex
{
    // Gravity Well
    //
    // Every opponent inside the ring is pinned for a few seconds: slower, pushed
    // downward while airborne and unable to jump. Anyone caught in the air is
    // slammed for damage when they land. Extra stacks raise the radius and the
    // duration. When the pin runs out everything is put back.
    public static class GravityWell
    {
        public const float BaseRadius = 5f;
        public const float RadiusPerExtraStack = 2f;
        /// <summary>
        /// With three stacks and power 1, the zone has radius 5 + 2*2 = 9 before the reward
        /// multiplier and lasts 3 + 1*2 = 5 seconds.
        /// </summary>
        public const float BaseSeconds = 3f;
        public const float SecondsPerExtraStack = 1f;
        public const float SlamDamage = 25f;
        public const float SlowFraction = 0.5f;
        public const float DownSpeed = 30f;         // downward speed is set directly while airborne

        public static void Cast(Player caster, int stacks)
        {
            int extra = Mathf.Max(0, stacks - 1);
            Vector2 cursor = Aim.CursorPoint(caster);
            // Power scales both values, so with one stack and a power of 1.5 the pin lasts 3 * 1.5
            // = 4.5 seconds.
            NetworkingManager.RPC(typeof(GravityWell), nameof(RPC_Well),
                caster.playerID, cursor.x, cursor.y,
                (BaseRadius + RadiusPerExtraStack * extra) * ChallengeRewards.GravityZoneMultiplier(caster) * Power(caster),
                (BaseSeconds + SecondsPerExtraStack * extra) * Power(caster));
        }

        /// <summary>
        /// Power is read each time it is called, so the slow, the downward speed and the slam
        /// damage use the pinning caster's power at the moment each is applied.
        /// </summary>
        public static float Power(Player caster) => ElementRegistry.Power(caster, Element.Gravity);

        [UnboundRPC]
        public static void RPC_Well(int casterId, float x, float y, float radius, float seconds)
        {
            Player caster = null;
            foreach (var p in PlayerManager.instance.players)
                if (p.playerID == casterId) caster = p;
            if (caster == null) return;

            var center = new Vector2(x, y);
            // The flash is spawned even when nobody is caught.
            new GameObject("GravityWellZone").AddComponent<GravityWellFlash>().Begin(center, radius);

            int caught = 0;
            foreach (var p in PlayerManager.instance.players)
            {
                if (p == caster || p.teamID == caster.teamID || p.data.dead) continue;
                if (Vector2.Distance(p.transform.position, center) > radius) continue;
                // Every client applies the pin to every caught opponent, so each client holds its
                // own GravityPin for that target.
                GravityPin.Apply(p, caster, seconds);
                caught++;
            }
            // Two or more opponents caught in one cast report CrowdControl.
            if (caught >= 2)
                ChallengeTracker.Report(caster, ChallengeId.CrowdControl);
        }
    }

    // Holds a pinned player: lowers their movement speed, forces them downward
    // while airborne, slams them when they land if they were caught in the air,
    // and draws a ring over their head. The speed taken away is given back when
    // the pin goes away.
    public class GravityPin : MonoBehaviour
    {
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> Velocity =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");

        private const int RingSegments = 32;

        private Player player;
        private Player caster;
        private float endsAt;
        private bool slamPending;
        /// <summary>
        /// Holds the exact amount of speed removed, so that OnDestroy gives back the same amount
        /// rather than recalculating it.
        /// </summary>
        private float moveDelta;
        private LineRenderer ring;

        public static bool IsPinned(CharacterData data) =>
            data != null && data.GetComponent<GravityPin>() != null;

        public static void Apply(Player target, Player caster, float seconds)
        {
            var pin = target.GetComponent<GravityPin>();
            if (pin == null)
            {
                pin = target.gameObject.AddComponent<GravityPin>();
                pin.player = target;
                // The slow is min(0.85, 0.5 * power) of the current speed. A speed of 1 with power
                // 1 loses 0.5; with power 2 it loses 0.85, since the cap keeps at least 15%. A
                // recast onto an existing pin never adds a second slow.
                pin.moveDelta = target.data.stats.movementSpeed
                    * Mathf.Min(0.85f, GravityWell.SlowFraction * GravityWell.Power(caster));
                target.data.stats.movementSpeed -= pin.moveDelta;
                pin.BuildRing();
            }
            // A recast hands the pin to the newest caster, whose power and credit are used from
            // then on.
            pin.caster = caster;
            // The Max stops a shorter recast from cutting a pin short: with 2 s left, a 3 s recast
            // ends in 3 s, and with 5 s left it changes nothing. A new pin starts with endsAt at
            // 0.
            pin.endsAt = Mathf.Max(pin.endsAt, Time.time + seconds);
            // The slam is armed only if the target is airborne when pinned; a later recast on the
            // ground leaves an armed slam as it was.
            if (!target.data.isGrounded)
                pin.slamPending = true;
        }

        public static void ClearAll()
        {
            // Destroying the components runs OnDestroy on each one, which gives back the speed.
            foreach (var pin in FindObjectsOfType<GravityPin>())
                Destroy(pin);
        }

        private void Update()
        {
            CharacterData data = player.data;
            // The pin removes itself when its target dies or the end time passes.
            if (data.dead || Time.time >= endsAt)
            {
                Destroy(this);
                return;
            }

            if (data.view.IsMine)
            {
                Vector2 vel = Velocity(data.playerVel);
                float down = GravityWell.DownSpeed * GravityWell.Power(caster);
                // The vertical speed is overwritten only while it falls slower than the limit, so
                // a faster fall is kept and horizontal speed is untouched. With power 1, any y
                // above -30 is set to -30.
                if (!data.isGrounded && vel.y > -down)
                    Velocity(data.playerVel) = new Vector2(vel.x, -down);
            }

            // Every client detects the landing and shows the banner, but only the owning client
            // deals the damage.
            if (slamPending && data.isGrounded)
            {
                slamPending = false;
                if (data.view.IsMine)
                    data.healthHandler.CallTakeDamage(Vector2.down * GravityWell.SlamDamage * GravityWell.Power(caster),
                        player.transform.position, null, caster, true);
                MomentBanner.Show("SLAMMED!", player, new Color(0.7f, 0.3f, 1f));
            }

            DrawRing();
        }

        private void OnDestroy()
        {
            // Movement speed is given back whenever the pin goes away, whether it expired, its
            // target died or ClearAll ran.
            if (player != null)
                player.data.stats.movementSpeed += moveDelta;
            if (ring != null)
                Destroy(ring.gameObject);
        }

        private void BuildRing()
        {
            // The ring lives on its own unparented object, so OnDestroy must destroy it
            // explicitly.
            var o = new GameObject("GravityPinRing");
            ring = o.AddComponent<LineRenderer>();
            ring.useWorldSpace = true;
            ring.positionCount = RingSegments;
            ring.loop = true;
            ring.material = new Material(Shader.Find("Sprites/Default"));
            ring.sortingOrder = 100;
        }

        private void DrawRing()
        {
            // An ellipse 2.4 wide and 0.7 tall floats 1.6 units above the player, pulsing in alpha
            // at 18 radians per second.
            Vector3 above = player.transform.position + Vector3.up * 1.6f;
            float pulse = 0.5f + 0.5f * Mathf.Sin(Time.time * 18f);
            ring.startColor = ring.endColor = new Color(0.75f, 0.3f, 1f, 0.6f + 0.4f * pulse);
            ring.startWidth = ring.endWidth = 0.12f;
            for (int i = 0; i < RingSegments; i++)
            {
                float a = i * Mathf.PI * 2f / RingSegments;
                ring.SetPosition(i, above + new Vector3(Mathf.Cos(a) * 1.2f, Mathf.Sin(a) * 0.35f, 0f));
            }
        }
    }

    // Pinned players cannot jump.
    [HarmonyPatch(typeof(PlayerJump), nameof(PlayerJump.Jump))]
    internal static class PinnedJumpPatch
    {
        /// <summary>
        /// Returning false skips PlayerJump.Jump, so a player carrying a GravityPin cannot jump.
        /// </summary>
        private static bool Prefix(PlayerJump __instance) =>
            __instance.GetComponent<GravityPin>() == null;
    }

    // A burst of falling purple lines inside the ring.
    internal class GravityWellFlash : MonoBehaviour
    {
        private const float Seconds = 0.45f;
        private const int Streaks = 10;

        public void Begin(Vector2 center, float radius) => StartCoroutine(Run(center, radius));

        private IEnumerator Run(Vector2 center, float radius)
        {
            var mat = new Material(Shader.Find("Sprites/Default"));
            var streaks = new List<LineRenderer>();
            var offsets = new float[Streaks];
            for (int i = 0; i < Streaks; i++)
            {
                streaks.Add(Line("Streak" + i, mat, 2, false));
                // Random offsets of up to 0.35 radii stagger the streaks' starting heights.
                offsets[i] = UnityEngine.Random.Range(0f, 0.35f);
            }

            float t = 0f;
            while (t < Seconds)
            {
                float f = t / Seconds;
                float fade = 1f - f;
                var col = new Color(0.75f, 0.3f, 1f, fade);
                for (int i = 0; i < Streaks; i++)
                {
                    // Ten streaks are spread evenly across 90% of the radius on each side: i = 0
                    // sits at -0.9r and i = 9 at +0.9r.
                    float x = center.x + Mathf.Lerp(-radius * 0.9f, radius * 0.9f, i / (Streaks - 1f));
                    // Each streak starts r*(1 + offset) above the centre and drops 2.2r over the
                    // flash; with r = 5 and offset 0, it goes from +5 to -6.
                    float y = center.y + radius * (1f + offsets[i]) - f * radius * 2.2f;
                    // The top of each streak is transparent and the lower end carries the colour,
                    // whose alpha fades from 1 to 0 over the flash.
                    streaks[i].startColor = new Color(1f, 0.5f, 1f, 0f);
                    streaks[i].endColor = col;
                    streaks[i].startWidth = streaks[i].endWidth = 0.18f;
                    // Each streak is a 3-unit line trailing upward from its head.
                    streaks[i].SetPosition(0, new Vector3(x, y + 3f, 0f));
                    streaks[i].SetPosition(1, new Vector3(x, y, 0f));
                }
                t += Time.deltaTime;
                yield return null;
            }

            // Destroying the root also destroys the child streak objects.
            Destroy(gameObject);
        }

        private LineRenderer Line(string name, Material mat, int points, bool loop)
        {
            var o = new GameObject(name);
            // Parenting ties each streak's lifetime to the flash, while useWorldSpace keeps the
            // positions set in Run absolute.
            o.transform.SetParent(transform, false);
            var l = o.AddComponent<LineRenderer>();
            l.useWorldSpace = true;
            l.loop = loop;
            l.positionCount = points;
            l.material = mat;
            l.sortingOrder = 100;
            return l;
        }
    }
}
