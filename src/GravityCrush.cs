/*
 * Drives a gravity pulse aimed at the cursor. Cast runs on the caster's client, where it works out
 * the aim point and the final radius and sends both by RPC. Each receiving client's RPC_Crush
 * finds the caster and spawns a GravityCrushZone, which runs the same timeline locally. First
 * comes a pulsing warning ring; then victims are chosen and their start distances recorded. During
 * the pull, velocities are set so that victims and loose rigidbodies converge on the centre, and
 * at the end each victim is stopped and damaged. Velocity and damage for a victim are applied only
 * on the client whose view of that victim IsMine.
 */
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using TordeMex.Challenges;
using TordeMex.Elements;
using Photon.Pun;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex
{
    // Gravity Crush
    //
    // A pulse at the cursor. Every opponent inside the ring is yanked into the
    // middle, then takes damage that scales with how far they travelled. An
    // opponent who blocked just before the pull parries it and gets a banner
    // instead. The caster's own team is left alone.
    public static class GravityCrush
    {
        /// <summary>
        /// Timeline: 0.5 s of warning, then 0.25 s of pull, then damage in the same frame the pull
        /// ends.
        /// </summary>
        public const float WarningSeconds = 0.5f;
        public const float PullSeconds = 0.25f;
        public const float BaseRadius = 5f;            // one Gravity Crush
        /// <summary>
        /// RadiusFor(1) = 5 and RadiusFor(3) = 5 + 2*2 = 9; a stack count of zero or less still
        /// gives 5 because of the Max.
        /// </summary>
        public const float RadiusPerExtraStack = 2f;
        public const float BaseDamage = 10f;
        /// <summary>
        /// A victim pulled 8 units takes 10 + 2.5*8 = 30 before power is applied; the 50 cap is
        /// reached at 16 units.
        /// </summary>
        public const float DamagePerUnitPulled = 2.5f;
        public const float MaxDamage = 50f;
        public const float ParryWindow = 0.6f;         // a block this recent when it lands parries it

        private const float ControllerAimDistance = 10f;

        public static float RadiusFor(int stacks) =>
            BaseRadius + RadiusPerExtraStack * Mathf.Max(0, stacks - 1);

        public static void Cast(Player caster, int stacks)
        {
            Vector2 cursor = Aim.CursorPoint(caster);
            // The radius is fully scaled here on the caster's side, so every client builds its
            // zone from the same number; for example, with one stack and multipliers of 1.5 and
            // 1.2 the radius is 5 * 1.5 * 1.2 = 9.
            NetworkingManager.RPC(typeof(GravityCrush), nameof(RPC_Crush),
                caster.playerID, cursor.x, cursor.y, RadiusFor(stacks)
                    * ChallengeRewards.GravityZoneMultiplier(caster)
                    * ElementRegistry.Power(caster, Element.Gravity));
        }

        [UnboundRPC]
        public static void RPC_Crush(int casterId, float x, float y, float radius)
        {
            Player caster = null;
            // The caster is found by playerID, with the last match winning; if no player has that
            // id, the cast does nothing on this client.
            foreach (var p in PlayerManager.instance.players)
                if (p.playerID == casterId) caster = p;
            if (caster == null) return;

            // Each cast gets its own zone object, so overlapping casts run independently.
            var zone = new GameObject("GravityCrushZone");
            zone.AddComponent<GravityCrushZone>().Begin(caster, new Vector2(x, y), radius);
        }
    }

    internal class GravityCrushZone : MonoBehaviour
    {
        /// <summary>
        /// Reads and writes PlayerVelocity's non-public "velocity" field by reference.
        /// </summary>
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> PlayerVelocityField =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");

        private const int Segments = 48;
        private Player caster;
        private Vector2 center;
        private float radius;
        private LineRenderer ring;

        public void Begin(Player caster, Vector2 center, float radius)
        {
            this.caster = caster;
            this.center = center;
            this.radius = radius;
            transform.position = center;

            // With loop enabled, the 48 points close into a circle.
            ring = gameObject.AddComponent<LineRenderer>();
            ring.useWorldSpace = true;
            ring.loop = true;
            ring.positionCount = Segments;
            ring.material = new Material(Shader.Find("Sprites/Default"));
            ring.sortingOrder = 100;

            StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            // warning: ring pulses for half a second before the pull
            float t = 0f;
            while (t < GravityCrush.WarningSeconds)
            {
                // pulse swings between 0 and 1 at 40 radians per second, about 6.4 flashes per
                // second, driving both the alpha and the width of the ring.
                float pulse = 0.5f + 0.5f * Mathf.Sin(t * 40f);
                DrawRing(radius, new Color(0.7f, 0.3f, 1f, 0.4f + 0.5f * pulse), 0.15f + 0.1f * pulse);
                t += Time.deltaTime;
                yield return null;
            }

            // opponents who blocked just before the pull lands parry it
            var victims = new List<Player>();
            foreach (var p in PlayerManager.instance.players)
            {
                if (p == caster || p.teamID == caster.teamID || p.data.dead) continue;
                // Distance is measured when the warning ends, not at cast time, so players can
                // step out of the ring during the warning.
                if (Vector2.Distance(p.transform.position, center) > radius) continue;
                // A block less than 0.6 s old parries the pull: that player gets a banner and is
                // neither pulled nor damaged nor counted.
                if (p.data.block.sinceBlock < GravityCrush.ParryWindow)
                    MomentBanner.Show("PARRIED!", p, new Color(0.4f, 0.9f, 1f));
                else
                    victims.Add(p);
            }

            // damage scales with the distance they travel, so record it now
            var startDistance = new Dictionary<Player, float>();
            // Recorded before the pull moves anyone, since damage depends on this starting
            // distance.
            foreach (var v in victims)
                startDistance[v] = Vector2.Distance(v.transform.position, center);

            // loose physics objects inside the ring are pulled too; networked ones
            // only on the master client
            var objects = LooseObjectsInZone();

            // The pull timer restarts from zero, reusing t after the warning loop.
            t = 0f;
            while (t < GravityCrush.PullSeconds)
            {
                // velocity set directly so everything reaches the middle as the pull ends
                float left = Mathf.Max(0.05f, GravityCrush.PullSeconds - t);
                // The ring shrinks from the full radius down to 0.3 over the pull.
                DrawRing(Mathf.Lerp(radius, 0.3f, t / GravityCrush.PullSeconds), new Color(1f, 0.3f, 0.9f), 0.30f);
                // Only the owning client writes a victim's velocity; destroyed or dead victims are
                // skipped.
                foreach (var v in victims)
                    if (v != null && !v.data.dead && v.data.view.IsMine)
                        PlayerVelocityField(v.data.playerVel) = (center - (Vector2)v.transform.position) / left;
                foreach (var rb in objects)
                    if (rb != null) rb.velocity = (center - rb.position) / left;
                t += Time.deltaTime;
                yield return null;
            }

            // stop the victims and deal the damage
            foreach (var v in victims)
            {
                // The same ownership check as during the pull means each victim is stopped and
                // damaged only on their own client.
                if (v == null || v.data.dead || !v.data.view.IsMine) continue;
                PlayerVelocityField(v.data.playerVel) = Vector2.zero;
                float power = ElementRegistry.Power(caster, Element.Gravity);
                // Power multiplies after the cap, so damage can exceed MaxDamage: a victim who
                // started 20 units out gets min(50, 60) = 50, times a power of 1.2, for 60.
                float damage = Mathf.Min(GravityCrush.MaxDamage,
                    GravityCrush.BaseDamage + GravityCrush.DamagePerUnitPulled * startDistance[v]) * power;
                v.data.healthHandler.CallTakeDamage(Vector2.up * damage, center, null, caster, true);
            }
            // Parried players are not in victims, so they do not count toward the two needed for
            // the challenge report or the banner.
            if (victims.Count >= 2)
                ChallengeTracker.Report(caster, ChallengeId.CrowdControl);

            if (victims.Count >= 2)
                MomentBanner.Show($"GRAVITY CRUSH x{victims.Count}", caster, new Color(0.7f, 0.3f, 1f));

            // Destroying the zone object also removes its ring.
            Destroy(gameObject);
        }

        private List<Rigidbody2D> LooseObjectsInZone()
        {
            var list = new List<Rigidbody2D>();
            foreach (var hit in Physics2D.OverlapCircleAll(center, radius))
            {
                var rb = hit.attachedRigidbody;
                // Only dynamic bodies count; the Contains check keeps a body with several
                // colliders to one entry, and bodies under a Player are skipped because players
                // are pulled separately.
                if (rb == null || rb.bodyType != RigidbodyType2D.Dynamic
                    || list.Contains(rb) || rb.GetComponentInParent<Player>() != null) continue;
                var net = rb.GetComponent<NetworkPhysicsObject>();
                // On non-master clients, bodies carrying a NetworkPhysicsObject are left out, so
                // only the master client pulls those.
                if (net != null && !PhotonNetwork.IsMasterClient) continue;
                list.Add(rb);
            }
            return list;
        }

        /// <summary>
        /// The ring is redrawn around the fixed centre at radius r, with points 7.5 degrees apart
        /// (360 / 48).
        /// </summary>
        private void DrawRing(float r, Color color, float width)
        {
            ring.startColor = ring.endColor = color;
            ring.startWidth = ring.endWidth = width;
            for (int i = 0; i < Segments; i++)
            {
                float a = i * Mathf.PI * 2f / Segments;
                ring.SetPosition(i, new Vector3(center.x + Mathf.Cos(a) * r, center.y + Mathf.Sin(a) * r, 0f));
            }
        }
    }
}
