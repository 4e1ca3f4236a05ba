/*
 * Tracks challenge progress for locally owned players. SetupForGame rebuilds a static list of
 * trackers, and each one subscribes to its player's damage, block and shoot events. Other code
 * reports by Player through static helpers (Report, ReportTime, NoteEarth, HandleDeath), which are
 * ignored when the player has no tracker. Every path ends in Add, which enforces the unlocked,
 * active and not-done rules, caps progress at the target and sends the grant RPC once.
 * OnPointStart and OnPointEnd must bracket each point so the per-point counters and the loss
 * streak stay right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TordeMex.Art;
using TordeMex.Elements;
using UnboundLib;
using UnityEngine;

namespace TordeMex.Challenges
{
    /// <summary>
    /// Attached to each locally owned player. Tracks progress, unlocks and completion of every
    /// challenge, and asks for the reward once a challenge reaches its target.
    /// </summary>
    public class ChallengeTracker : MonoBehaviour
    {
        /// <summary>
        /// Registry of live trackers. Destroyed entries can linger until removed, which is why
        /// Local and ForEach skip null.
        /// </summary>
        private static readonly List<ChallengeTracker> all = new List<ChallengeTracker>();

        public static IEnumerable<ChallengeTracker> Local => all.Where(t => t != null);

        /// <summary>
        /// All four arrays are indexed by (int)ChallengeId and sized to ChallengeList.All, so ids
        /// must run from 0 to one less than that length.
        /// </summary>
        private readonly int[] progress = new int[ChallengeList.All.Length];
        private readonly bool[] done = new bool[ChallengeList.All.Length];
        private readonly bool[] unlocked = new bool[ChallengeList.All.Length];
        private readonly float[] timeAccum = new float[ChallengeList.All.Length];
        /// <summary>
        /// Starts far in the past so Landslide's 3 second window cannot match before any Earth hit
        /// is noted.
        /// </summary>
        private float lastEarthAt = -100f;
        /// <summary>
        /// A kill earns Bounce Lord or Trick Shot only if our last hit on that victim landed at
        /// most 0.6s before the death.
        /// </summary>
        private const float KillCreditWindow = 0.6f;

        // per-victim record of our recent bullet hits, for Trick Shot / Bounce Lord
        private readonly Dictionary<Player, KeyValuePair<float, int>> lastHit =
            new Dictionary<Player, KeyValuePair<float, int>>();

        public Player Player { get; private set; }
        public int Progress(ChallengeId id) => progress[(int)id];
        public bool Done(ChallengeId id) => done[(int)id];
        public bool Unlocked(ChallengeId id) => unlocked[(int)id];

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the list is cleared explicitly. The
        /// later OnDestroy calls then find nothing to remove.
        /// </summary>
        public static void SetupForGame()
        {
            foreach (var t in all.ToList())
            {
                if (t != null) Destroy(t);
            }

            all.Clear();
            EnsureLocal();
        }

        /// <summary>
        /// Adds trackers only for players whose network view is ours. It skips players that already
        /// have one, so calling it again adds none.
        /// </summary>
        public static void EnsureLocal()
        {
            if (!ChallengeState.ActiveThisGame || PlayerManager.instance == null)
            {
                return;
            }

            foreach (var player in PlayerManager.instance.players)
            {
                if (player == null || player.data == null || player.data.view == null || !player.data.view.IsMine)
                {
                    continue;
                }

                if (player.GetComponent<ChallengeTracker>() != null)
                {
                    continue;
                }

                player.gameObject.AddComponent<ChallengeTracker>().Init(player);
            }
        }

        private CharacterData data;
        private Gun gun;
        private Block block;
        private CharacterStatModifiers stats;
        private float airTime;

        /// <summary>
        /// Caches the components before Subscribe needs them. The first unlock pass is silent, so
        /// challenges unlocked at spawn are not announced.
        /// </summary>
        private void Init(Player p)
        {
            Player = p;
            data = p.data;
            gun = data.weaponHandler.gun;
            block = data.block;
            stats = data.stats;

            all.Add(this);
            Subscribe();
            CheckUnlocks(announce: false);
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription, even though this
        /// runs again at every point start.
        /// </summary>
        private void Subscribe()
        {
            stats.DealtDamageAction -= OnDealtDamage;
            stats.DealtDamageAction += OnDealtDamage;
            block.BlockProjectileAction -= OnBlockedProjectile;
            block.BlockProjectileAction += OnBlockedProjectile;
            gun.ShootPojectileAction -= OnShoot;
            gun.ShootPojectileAction += OnShoot;
        }

        private void OnDestroy()
        {
            all.Remove(this);
            if (stats != null) stats.DealtDamageAction -= OnDealtDamage;
            if (block != null) block.BlockProjectileAction -= OnBlockedProjectile;
            if (gun != null) gun.ShootPojectileAction -= OnShoot;
        }

        public static void ForEach(Action<ChallengeTracker> a)
        {
            foreach (var t in all.ToList())
            {
                if (t != null) a(t);
            }
        }

        /// <summary>
        /// Does nothing for a null player or a player without a tracker, such as a remote player.
        /// </summary>
        public static void Report(Player p, ChallengeId id, int amount = 1)
        {
            var t = p != null ? p.GetComponent<ChallengeTracker>() : null;
            if (t != null) t.Add(id, amount);
        }

        /// <summary>
        /// Accumulates fractional seconds and reports them as progress in whole units.
        /// </summary>
        public static void ReportTime(Player p, ChallengeId id, float seconds)
        {
            var t = p != null ? p.GetComponent<ChallengeTracker>() : null;
            if (t == null) return;

            // Whole seconds are reported and the fraction is kept. For example, three calls of
            // 0.4s reach 1.2, so 1 is added and 0.2 carries over.
            int i = (int)id;
            t.timeAccum[i] += seconds;
            int whole = Mathf.FloorToInt(t.timeAccum[i]);
            if (whole > 0)
            {
                t.timeAccum[i] -= whole;
                t.Add(id, whole);
            }
        }

        public static void NoteEarth(Player p)
        {
            var t = p != null ? p.GetComponent<ChallengeTracker>() : null;
            if (t != null) t.lastEarthAt = Time.time;
        }

        /// <summary>
        /// Resets per-point state, drops stale hit records and announces any challenge whose unlock
        /// condition now holds.
        /// </summary>
        public void OnPointStart()
        {
            Subscribe();
            diedThisPoint = false;
            shotsThisPoint = 0;
            lastHit.Clear();
            CheckUnlocks(announce: true);
        }

        public void OnPointEnd()
        {
            // A point counts as lost if we died during it or are dead at its end. Underdog needs
            // at least five such points in a row before this one.
            if (!diedThisPoint && !data.dead)
            {
                if (shotsThisPoint == 0) Add(ChallengeId.Pacifist);
                if (lossStreak >= 5) Add(ChallengeId.Underdog);
                lossStreak = 0;
            }
            else
            {
                lossStreak++;
            }
        }

        /// <summary>
        /// Challenges without an Unlock predicate unlock at once and are never announced. Once
        /// unlocked, a challenge stays unlocked, and inactive ones are skipped.
        /// </summary>
        private void CheckUnlocks(bool announce)
        {
            foreach (var def in ChallengeList.All)
            {
                int i = (int)def.Id;
                if (unlocked[i] || !ChallengeState.IsActive(def.Id))
                {
                    continue;
                }

                if (def.Unlock != null && !def.Unlock(Player))
                {
                    continue;
                }

                unlocked[i] = true;
                if (announce && def.Unlock != null)
                {
                    ChallengeHud.NewChallenge(Player, def.Id);
                }
            }
        }

        #region Kills, deaths and void

        /// <summary>
        /// The victim is marked and void credit is given before the killer checks, so both happen
        /// even for suicides and team kills.
        /// </summary>
        public static void HandleDeath(Player dead)
        {
            if (dead == null) return;

            var victimTracker = dead.GetComponent<ChallengeTracker>();
            if (victimTracker != null) victimTracker.diedThisPoint = true;

            var voider = VoidCaster.WhoVoided(dead);
            if (voider != null) Report(voider, ChallengeId.IntoTheVoid);

            var killer = dead.data != null ? dead.data.lastSourceOfDamage : null;
            if (killer == null || killer == dead || killer.teamID == dead.teamID)
            {
                return;
            }

            var t = killer.GetComponent<ChallengeTracker>();
            // A killer who is already dead gets no kill challenges.
            if (t == null || t.data.dead) return;

            t.Add(ChallengeId.Rampage);

            // For example, with 100 max health, a killer at 25 or less earns Serial Clutcher.
            if (t.data.health <= t.data.maxHealth * 0.25f) t.Add(ChallengeId.SerialClutcher);

            var status = dead.GetComponent<ElementStatus>();
            if (status != null && status.RecentlyChilled) t.Add(ChallengeId.ColdBlooded);

            // Landslide: a kill within 3s of our last Earth hit.
            if (Time.time - t.lastEarthAt <= 3f) t.Add(ChallengeId.Landslide);

            // Uses the bounce count of our most recent hit on this victim: 1 bounce earns Bounce
            // Lord, and 2 or more earn both.
            if (t.lastHit.TryGetValue(dead, out var hit) && Time.time - hit.Key <= KillCreditWindow)
            {
                if (hit.Value >= 1) t.Add(ChallengeId.BounceLord);
                if (hit.Value >= 2) t.Add(ChallengeId.TrickShot);
            }
        }
        #endregion

        #region Hooks

        private bool diedThisPoint;
        private int shotsThisPoint;
        private int lossStreak;
        private float nextUnlockCheck;

        private void OnDealtDamage(Vector2 damage, bool selfDamage)
        {
        }

        /// <summary>
        /// A bullet ended without hitting an enemy during a live fight: the hit streak starts over.
        /// </summary>
        internal void BulletMissed()
        {
            if (!FightIsLive() || data == null || data.dead)
            {
                return;
            }

            int i = (int)ChallengeId.HitStreak;
            if (done[i] || progress[i] == 0)
            {
                return;
            }

            progress[i] = 0;
            ChallengeHud.Progressed(Player, ChallengeId.HitStreak, 0);
        }

        /// <summary>
        /// Live means no card pick is under way, a battle is ongoing and at least two teams are
        /// alive.
        /// </summary>
        private static bool FightIsLive()
        {
            if (InPick())
            {
                return false;
            }

            if (GameManager.instance == null || !GameManager.instance.battleOngoing)
            {
                return false;
            }

            return PlayerManager.instance != null && PlayerManager.instance.TeamsAlive() >= 2;
        }

        /// <summary>
        /// Reads PlayerVelocity's private "simulated" field through a field reference built once
        /// for the class.
        /// </summary>
        private static readonly AccessTools.FieldRef<PlayerVelocity, bool> SimulatedRef =
            AccessTools.FieldRefAccess<PlayerVelocity, bool>("simulated");

        private static bool Simulated(PlayerVelocity v) => SimulatedRef(v);

        internal static bool InPick()
        {
            if (ChallengeHud.PickPhase)
            {
                return true;
            }

            return CardChoice.instance != null && CardChoice.instance.IsPicking;
        }

        private void OnBlockedProjectile(GameObject projectile, Vector3 forward, Vector3 hitPos)
        {
            Add(ChallengeId.Untouchable);
        }

        /// <summary>
        /// Shots are counted before the null check, so Pacifist fails on any shot. Each real
        /// projectile gets a BulletWatch that reports its hit or miss back here.
        /// </summary>
        private void OnShoot(GameObject projectile)
        {
            shotsThisPoint++;
            if (projectile == null) return;

            var watch = projectile.AddComponent<BulletWatch>();
            watch.Owner = this;
        }

        internal void BulletHitEnemy(Player target, int bounces)
        {
            // Overwrites any older record, so kill credit looks only at the latest hit on that
            // player.
            lastHit[target] = new KeyValuePair<float, int>(Time.time, bounces);
            Add(ChallengeId.Sharpshooter);
            Add(ChallengeId.HitStreak);
        }

        private void Update()
        {
            // Uses unscaled time, so unlock checks keep running every 0.5s even when the time
            // scale is zero.
            if (Time.unscaledTime >= nextUnlockCheck)
            {
                nextUnlockCheck = Time.unscaledTime + 0.5f;
                CheckUnlocks(announce: true);
            }

            if (data == null || !data.isPlaying || data.dead || !FightIsLive())
            {
                return;
            }

            // Marathon counts time in the air, neither grounded nor wall-grabbing, while simulated.
            bool airborne = !data.isGrounded && !data.isWallGrab;
            if (data.playerVel == null || !Simulated(data.playerVel) || !airborne)
            {
                return;
            }

            // airTime is never reset here, so it adds up over the whole game while progress tracks
            // its whole seconds.
            airTime += Time.deltaTime;

            // For example, if airTime is 2.7 and progress is 1, then 1 is added. If progress has
            // been capped at the target, Add ignores the call.
            int whole = Mathf.FloorToInt(airTime);
            int prev = progress[(int)ChallengeId.Marathon];
            if (whole > prev) Add(ChallengeId.Marathon, whole - prev);
        }
        #endregion

        #region Progress

        private void Add(ChallengeId id, int amount = 1)
        {
            int i = (int)id;
            // Progress counts only for an active, unlocked challenge that is not done.
            if (!ChallengeState.IsActive(id) || done[i] || !unlocked[i])
            {
                return;
            }

            var def = ChallengeList.Get(id);
            // For example, with a target of 10, progress 8 plus 5 becomes 10. The challenge is
            // then done, and the grant RPC carries the player id and challenge index.
            progress[i] = Mathf.Min(def.Target, progress[i] + amount);
            ChallengeHud.Progressed(Player, id, progress[i]);

            if (progress[i] >= def.Target)
            {
                // done is set before the RPC, so later Add calls return early and the grant is
                // sent once.
                done[i] = true;
                NetworkingManager.RPC(typeof(ChallengeRewards), "RPC_Grant", Player.playerID, i);
            }
        }
        #endregion
    }

    /// <summary>
    /// Watches the reflect component as well as the hit, because Trick Shot needs to know whether
    /// the shot bounced before it ended up hitting someone.
    /// </summary>
    internal class BulletWatch : MonoBehaviour
    {
        /// <summary>
        /// Set by OnShoot right after AddComponent and before Start runs.
        /// </summary>
        public ChallengeTracker Owner;
        private int bounces;
        private bool hitEnemy;

        /// <summary>
        /// Hooks into the hit and reflect components, which may sit on child objects of the
        /// projectile.
        /// </summary>
        private void Start()
        {
            var hit = GetComponentInChildren<ProjectileHit>();
            if (hit != null) hit.AddHitActionWithData(OnHit);

            var bounce = GetComponentInChildren<RayHitReflect>();
            if (bounce != null) bounce.reflectAction += (_) => bounces++;
        }

        private void OnHit(HitInfo info)
        {
            // Only the first enemy hit counts. Later hits from the same projectile are ignored.
            if (hitEnemy || Owner == null || info.transform == null) return;

            var player = info.transform.GetComponentInParent<Player>();
            // The team check leaves out the owner and their teammates.
            if (player == null || player.teamID == Owner.Player.teamID) return;

            hitEnemy = true;
            Owner.BulletHitEnemy(player, bounces);
        }

        private void OnDestroy()
        {
            // A projectile that never hit an enemy counts as a miss when it is destroyed.
            if (!hitEnemy && Owner != null) Owner.BulletMissed();
        }
    }
}
