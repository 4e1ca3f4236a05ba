/*
 * Counts each player's moment card copies and applies the stat buffs they grant. Every buff stores
 * the exact deltas it added to gun damage, fire delay and movement speed, so Revert subtracts
 * precisely that. Update removes timed buffs; RevertAll removes the rest at point start, point
 * end, death and destruction. OnPointStart rebuilds buffs from counters carried between points,
 * OnPointEnd updates them, HandleDeath routes kill procs to the killer, and block events feed
 * Parry God and gravity casts. A static list lets ForEach reach every tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace TordeMex
{
    // Counts each player's copies of every moment card and applies / reverts the stat
    // buffs they grant. Timed buffs expire on their own; the rest are dropped at the end
    // of the point or on death.
    // It lives on the player object so it travels with the body across rounds.
    public class MomentsTracker : MonoBehaviour
    {
        /// <summary>
        /// Clutch fires when the killer is at or below a quarter of max health, for example 25 of
        /// 100.
        /// </summary>
        private const float ClutchHealthFraction = 0.25f;
        private const float ClutchAttackSpeedBonus = 0.5f;
        private const float ClutchBuffSeconds = 4f;

        private const float LastBulletDamageBonus = 0.75f;

        private const float ParryDamageBonus = 1f;
        private const float ParryBuffSeconds = 2f;
        // per-kill attack speed and movement from Hype Train
        private const float HypeBonusPerStack = 0.1f;
        /// <summary>
        /// With 2 copies each kill adds 0.2 attack speed and movement, for at most five kills per
        /// point.
        /// </summary>
        private const int HypeMaxStacks = 5;

        private const float MainCharDamageBonus = 0.5f;
        private const float MainCharMoveBonus = 0.3f;

        private const float LowDiffDamagePerStack = 0.05f;
        /// <summary>
        /// Ten stacks cap Low Diff at 0.05 × 10 = 50% extra damage.
        /// </summary>
        private const int LowDiffMaxStacks = 10;

        private const float ComebackDamagePerLoss = 0.15f;
        private const float ComebackMovePerLoss = 0.1f;
        /// <summary>
        /// Example: 2 copies after a 5-point losing streak count 3 losses, giving 0.15 × 3 × 2 =
        /// 90% damage and 0.1 × 3 × 2 = 60% movement.
        /// </summary>
        private const int ComebackMaxLosses = 3;

        // base time between Parry God cooldown refunds; each extra copy shortens it
        private const float ParryRefundCooldown = 3f;

        private static readonly AccessTools.FieldRef<GunAmmo, int> CurrentAmmo =
            AccessTools.FieldRefAccess<GunAmmo, int>("currentAmmo");

        // copy count per moment card
        private readonly Dictionary<Moment, int> copies = new Dictionary<Moment, int>();
        /// <summary>
        /// Every applied buff, so RevertAll can undo all of them.
        /// </summary>
        private readonly List<Buff> buffs = new List<Buff>();

        private Player player;
        private CharacterData data;
        private Gun gun;
        private GunAmmo gunAmmo;
        private Block block;
        private CharacterStatModifiers stats;

        // every live tracker, for ForEach
        private static readonly List<MomentsTracker> all = new List<MomentsTracker>();
        /// <summary>
        /// Kept apart so Update can remove it the moment the magazine stops holding exactly one
        /// round.
        /// </summary>
        private Buff lastBulletBuff;
        private bool diedThisPoint;
        private bool tookDamageThisPoint;
        private bool mainCharacterFired;
        /// <summary>
        /// Starting at −10 lets the first parry pass both time checks at once.
        /// </summary>
        private float lastParryBanner = -10f;
        private float lastParryRefund = -10f;
        private int hypeStacks;
        private int lowDiffStacks;
        private int lossStreak;

        private class Buff
        {
            public float Damage;
            public float AttackSpeed;
            public float Move;
            public float ExpiresAt;
        }

        /// <summary>
        /// Creates and initialises the tracker on first request; later calls return the same one.
        /// </summary>
        public static MomentsTracker For(Player player)
        {
            var tracker = player.GetComponent<MomentsTracker>();
            if (tracker == null)
            {
                tracker = player.gameObject.AddComponent<MomentsTracker>();
                tracker.Init(player);
            }
            return tracker;
        }

        // apply `action` to every live tracker
        public static void ForEach(Action<MomentsTracker> action)
        {
            // Iterates a copy so the action may add or destroy trackers; the null check skips
            // destroyed Unity objects still listed.
            foreach (var tracker in all.ToList())
                if (tracker != null) action(tracker);
        }

        // a new game: give Low Diff / Comeback Kid / Hype Train a clean slate
        public static void ResetAllForNewGame()
        {
            // OnPointStart rebuilds Low Diff and Comeback buffs from lowDiffStacks and lossStreak,
            // so zeroing them keeps them from carrying into the new game.
            ForEach(t =>
            {
                t.buffs.Clear();
                t.lastBulletBuff = null;
                t.lowDiffStacks = 0;
                t.lossStreak = 0;
                t.hypeStacks = 0;
            });
        }

        private void Init(Player p)
        {
            player = p;
            data = p.data;
            gun = data.weaponHandler.gun;
            // The ammo component sits under the gun and may be missing; every ammo check tests it
            // for null.
            gunAmmo = gun.GetComponentInChildren<GunAmmo>();
            block = data.block;
            stats = data.stats;
            all.Add(this);
            Subscribe();
        }

        // unsubscribe first so calling this again every point never doubles the handlers
        private void Subscribe()
        {
            stats.WasDealtDamageAction -= OnDamaged;
            stats.WasDealtDamageAction += OnDamaged;
            block.BlockProjectileAction -= OnBlockedProjectile;
            block.BlockProjectileAction += OnBlockedProjectile;
            block.BlockAction -= OnBlock;
            block.BlockAction += OnBlock;
        }

        private void OnDestroy()
        {
            all.Remove(this);
            if (stats != null) stats.WasDealtDamageAction -= OnDamaged;
            if (block != null)
            {
                block.BlockProjectileAction -= OnBlockedProjectile;
                block.BlockAction -= OnBlock;
            }
            RevertAll();
        }

        public void AddCard(Moment m) => copies[m] = Copies(m) + 1;

        /// <summary>
        /// Removing an absent card leaves its count at zero.
        /// </summary>
        public void RemoveCard(Moment m) => copies[m] = Math.Max(0, Copies(m) - 1);

        private int Copies(Moment m) => copies.TryGetValue(m, out var n) ? n : 0;

        public void OnPointStart()
        {
            // Reverting first keeps the previous point's buffs from stacking under the new ones.
            RevertAll();
            Subscribe();
            diedThisPoint = false;
            tookDamageThisPoint = false;
            mainCharacterFired = false;
            // Hype Train stacks last one point only.
            hypeStacks = 0;

            // Infinite expiry means these buffs last until the next RevertAll.
            if (lowDiffStacks > 0)
                AddBuff(LowDiffDamagePerStack * lowDiffStacks, 0, 0, float.PositiveInfinity);

            int comebackCopies = Copies(Moment.ComebackKid);
            if (comebackCopies > 0 && lossStreak > 0)
            {
                int steps = Math.Min(lossStreak, ComebackMaxLosses);
                AddBuff(ComebackDamagePerLoss * steps * comebackCopies, 0,
                    ComebackMovePerLoss * steps * comebackCopies, float.PositiveInfinity);
            }
        }

        // surviving a point without taking damage stacks Low Diff; surviving at all ends
        // the loss streak that Comeback Kid feeds on
        public void OnPointEnd()
        {
            // Both the death flag and the current state count, so a player revived mid-point still
            // counts as having died.
            bool survived = !diedThisPoint && !data.dead;
            int lowDiffCopies = Copies(Moment.LowDiff);
            if (lowDiffCopies > 0 && survived && !tookDamageThisPoint)
            {
                lowDiffStacks = Math.Min(LowDiffMaxStacks, lowDiffStacks + lowDiffCopies);
                MomentBanner.Show("LOW DIFF", player, new Color(0.75f, 0.45f, 1f));
            }

            if (survived)
            {
                // Checked before the reset; a single loss earns no banner.
                if (lossStreak >= 2 && Copies(Moment.ComebackKid) > 0)
                    MomentBanner.Show("COMEBACK!", player, new Color(0.35f, 0.7f, 1f));
                lossStreak = 0;
            }
            else
            {
                lossStreak++;
            }
            RevertAll();
        }

        // call with the *killed* player (the victim); the killer gets CLUTCH / LAST BULLET /
        // HYPE TRAIN, as long as it is an enemy and not the victim itself
        public static void HandleDeath(Player dead)
        {
            if (dead == null) return;

            var victim = dead.GetComponent<MomentsTracker>();
            if (victim != null)
            {
                victim.diedThisPoint = true;
                // The victim's buffs go at once, before the killer's procs are handled.
                victim.RevertAll();
            }

            Player killer = dead.data != null ? dead.data.lastSourceOfDamage : null;
            // Suicides, team kills and deaths with no recorded source grant no procs.
            if (killer == null || killer == dead || killer.teamID == dead.teamID) return;

            var tracker = killer.GetComponent<MomentsTracker>();
            if (tracker != null) tracker.OnKill();
        }

        // the killer's procs: Clutch, Last Bullet, Hype Train
        private void OnKill()
        {
            // A killer who died in the same exchange gets nothing.
            if (data.dead) return;

            int clutchCopies = Copies(Moment.Clutch);
            if (clutchCopies > 0 && data.health <= data.maxHealth * ClutchHealthFraction)
            {
                data.healthHandler.Heal(data.maxHealth);
                // Clutch's buff is the only timed one, ending four seconds later.
                AddBuff(0, ClutchAttackSpeedBonus * clutchCopies, 0, Time.time + ClutchBuffSeconds);
                MomentBanner.Show("CLUTCH!", player, new Color(1f, 0.3f, 0.25f));
            }

            // A kill made with the magazine already empty refills it.
            if (Copies(Moment.LastBullet) > 0 && gunAmmo != null && CurrentAmmo(gunAmmo) <= 0)
            {
                gunAmmo.ReloadAmmo(true);
                MomentBanner.Show("LAST BULLET!", player, new Color(1f, 0.85f, 0.2f));
            }

            int hypeCopies = Copies(Moment.HypeTrain);
            if (hypeCopies > 0 && hypeStacks < HypeMaxStacks)
            {
                hypeStacks++;
                float bonus = HypeBonusPerStack * hypeCopies;
                AddBuff(0, bonus, bonus, float.PositiveInfinity);
                MomentBanner.Show("HYPE TRAIN x" + hypeStacks, player, new Color(1f, 0.55f, 0.1f));
            }
        }

        // CharacterStatModifiers.WasDealtDamageAction fires on every hit the player takes
        private void OnDamaged(Vector2 damage, bool selfDamage)
        {
            // Zero-damage events keep the Low Diff streak alive; self-damage still breaks it.
            if (damage.sqrMagnitude > 0) tookDamageThisPoint = true;
        }

        private void OnBlock(BlockTrigger.BlockTriggerType trigger)
        {
            int crushCopies = Copies(Moment.GravityCrush);
            // Only a default-triggered block by the owning, living player casts, and both gravity
            // cards can cast on the same block.
            if (crushCopies > 0 && trigger == BlockTrigger.BlockTriggerType.Default &&
                data.view.IsMine && !data.dead)
                GravityCrush.Cast(player, crushCopies);

            int wellCopies = Copies(Moment.GravityWell);
            if (wellCopies > 0 && trigger == BlockTrigger.BlockTriggerType.Default &&
                data.view.IsMine && !data.dead)
                GravityWell.Cast(player, wellCopies);
        }

        // Parry God: blocking a projectile refunds the block cooldown, at most once per
        // refund window (shorter with more copies, never under 1s)
        private void OnBlockedProjectile(GameObject projectile, Vector3 forward, Vector3 hitPos)
        {
            int parryCopies = Copies(Moment.ParryGod);
            if (parryCopies <= 0 || data.dead) return;

            // 1 copy: 3 s; 2: 2.25 s; 3: 1.5 s; 4 or more: the 1 s floor.
            float refundCooldown = Mathf.Max(1f, ParryRefundCooldown - 0.75f * (parryCopies - 1));
            if (Time.time - lastParryRefund < refundCooldown) return;
            lastParryRefund = Time.time;
            block.ResetCD(false);

            // The banner has its own 1 s limit, separate from the refund window.
            if (Time.time - lastParryBanner > 1f)
            {
                lastParryBanner = Time.time;
                MomentBanner.Show("PARRIED!", player, new Color(0.4f, 0.9f, 1f));
            }
        }

        private void Update()
        {
            if (data == null) return;

            // Walks backwards so RemoveAt never shifts entries not yet visited.
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                if (Time.time >= buffs[i].ExpiresAt)
                {
                    Revert(buffs[i]);
                    buffs.RemoveAt(i);
                }
            }

            bool alive = data.isPlaying && !data.dead;

            // Last Bullet: bonus damage while exactly one round is left in the magazine
            int lastBulletCopies = Copies(Moment.LastBullet);
            bool eligible = alive && lastBulletCopies > 0 && gunAmmo != null &&
                !gun.isReloading && CurrentAmmo(gunAmmo) == 1;
            // Added once when exactly one round remains and removed as soon as that stops,
            // including during a reload or after death.
            if (eligible && lastBulletBuff == null)
                lastBulletBuff = AddBuff(LastBulletDamageBonus * lastBulletCopies, 0, 0, float.PositiveInfinity);
            else if (!eligible && lastBulletBuff != null)
            {
                Revert(lastBulletBuff);
                buffs.Remove(lastBulletBuff);
                lastBulletBuff = null;
            }

            // Main Character: once per point, when left alone against two or more enemies
            int mainCopies = Copies(Moment.MainCharacter);
            if (alive && mainCopies > 0 && !mainCharacterFired && PlayerManager.instance != null)
            {
                var players = PlayerManager.instance.players;
                // Allies include the player, so allies == 1 means they are the last one alive on
                // their team; against three enemies the banner reads "1v3 MAIN CHARACTER".
                int allies = players.Count(p => p.teamID == player.teamID && !p.data.dead);
                int enemies = players.Count(p => p.teamID != player.teamID && !p.data.dead);
                if (allies == 1 && enemies >= 2)
                {
                    mainCharacterFired = true;
                    AddBuff(MainCharDamageBonus * mainCopies, 0, MainCharMoveBonus * mainCopies, float.PositiveInfinity);
                    block.ResetCD(false);
                    MomentBanner.Show("1v" + enemies + " MAIN CHARACTER", player, new Color(1f, 0.45f, 0.8f));
                }
            }
        }

        private Buff AddBuff(float damage, float attackSpeed, float move, float expiresAt)
        {
            // Deltas come from current stats, so stacked buffs compound; revert order doesn't
            // matter because each subtracts only its own stored delta.
            var buff = new Buff { ExpiresAt = expiresAt };

            // attack speed is a fire DELAY, so adding to the number would make the
            // gun fire SLOWER
            buff.Damage = gun.damage * damage;
            // A 0.3 fire delay with a 0.5 bonus becomes 0.3 / 1.5 = 0.2, stored as −0.1; damage 50
            // with a 0.5 bonus adds 25.
            buff.AttackSpeed = attackSpeed > 0
                ? gun.attackSpeed / (1f + attackSpeed) - gun.attackSpeed
                : 0;
            buff.Move = stats.movementSpeed * move;
            gun.damage += buff.Damage;
            gun.attackSpeed += buff.AttackSpeed;
            stats.movementSpeed += buff.Move;

            buffs.Add(buff);
            return buff;
        }

        private void Revert(Buff buff)
        {
            gun.damage -= buff.Damage;
            gun.attackSpeed -= buff.AttackSpeed;
            stats.movementSpeed -= buff.Move;
        }

        private void RevertAll()
        {
            // Without a gun nothing was applied, so there is nothing to undo.
            if (gun == null) return;
            foreach (var buff in buffs)
                Revert(buff);
            buffs.Clear();
            lastBulletBuff = null;
        }
    }
}
