using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using TordeMex.Challenges;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Elements
{
    // Block near a loose map object under the cursor to grab it and pull it to
    // where the cursor is for a short time. When the hold ends, the object flies
    // along the cursor's recent path. The throw is a synced velocity applied to
    // the object's real rigidbody, so throws connect (and snipe) for real.
    public class AirThrower : MonoBehaviour
    {
        public const float HoldSeconds = 1.0f;
        public const float GrabRadius = 1.2f;
        public const float ThrowMultiplier = 1.6f;
        public const float MaxThrowSpeed = 90f;

        private Player player;
        private Block block;
        private static AirSimulator sim;

        public static void Ensure(Player p)
        {
            // Adding a second AirThrower would subscribe OnBlock twice and start two holds per
            // block, so an existing one ends the call.
            if (p.GetComponent<AirThrower>() != null)
            {
                return;
            }

            var a = p.gameObject.AddComponent<AirThrower>();
            a.player = p;
            a.block = p.data.block;
            a.block.BlockAction += a.OnBlock;
        }

        private void OnDestroy()
        {
            if (block != null)
            {
                // Unsubscribes from the block event, which was subscribed to in Ensure.
                block.BlockAction -= OnBlock;
            }
        }

        private void OnBlock(BlockTrigger.BlockTriggerType trigger)
        {
            if (trigger != BlockTrigger.BlockTriggerType.Default)
            {
                return;
            }

            // Only the owning client starts a hold; otherwise every client would grab for the same
            // block.
            if (player.data.dead || player.data.view == null || !player.data.view.IsMine)
            {
                return;
            }

            // Needs at least one Gale Throw copy, and allows only one hold at a time per player.
            if (ElementRegistry.Copies(player, "Gale Throw") == 0 || GetComponent<AirHold>() != null)
            {
                return;
            }

            Rigidbody2D target = Find(Aim.CursorPoint(player));
            if (target == null)
            {
                return;
            }

            // Hold length scales with Air power, e.g. power 1.5 gives 1.5 seconds.
            gameObject.AddComponent<AirHold>().Begin(player, target, HoldSeconds * ElementRegistry.Power(player, Element.Air));
        }

        // Nearest dynamic rigidbody under the map root near the cursor that does
        // not belong to a player.
        private static Rigidbody2D Find(Vector2 point)
        {
            Transform root = MapPieces.MapRoot();
            if (root == null)
            {
                return null;
            }

            // Only dynamic bodies under the map root within 1.2 units qualify, so static pieces
            // and player bodies are never grabbed. Returns null when none qualify.
            return Physics2D.OverlapCircleAll(point, GrabRadius)
                .Select(c => c.attachedRigidbody)
                .Where(r => r != null && r.bodyType == RigidbodyType2D.Dynamic && r.transform.IsChildOf(root)
                    && r.GetComponentInParent<Player>() == null)
                .OrderBy(r => Vector2.Distance(r.position, point))
                .FirstOrDefault();
        }

        // Who simulates this rigidbody: networked physics objects are driven by the
        // master client (or the only client offline); anything else locally.
        internal static bool ShouldSimulate(Rigidbody2D rig)
        {
            // A body without NetworkPhysicsObject is moved by every client. A networked one is
            // moved only by the master, or by the only client when offline, so just one client
            // drives it.
            if (rig.GetComponent<NetworkPhysicsObject>() == null)
            {
                return true;
            }
            return PhotonNetwork.OfflineMode || PhotonNetwork.IsMasterClient;
        }

        [UnboundRPC]
        public static void RPC_Hold(string path, float x, float y)
        {
            Transform t = MapPieces.Resolve(path);
            Rigidbody2D rig = t != null ? t.GetComponent<Rigidbody2D>() : null;
            if (rig == null || !ShouldSimulate(rig))
            {
                return;
            }

            // Later targets overwrite earlier ones for the same body.
            holdTargets[rig] = new Vector2(x, y);

            // Created on first use and kept across scene loads; its FixedUpdate applies the holds.
            if (sim == null)
            {
                var go = new GameObject("AirSimulator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                sim = go.AddComponent<AirSimulator>();
            }
        }

        [UnboundRPC]
        public static void RPC_Throw(string path, float vx, float vy)
        {
            Transform t = MapPieces.Resolve(path);
            Rigidbody2D rig = t != null ? t.GetComponent<Rigidbody2D>() : null;
            if (rig == null)
            {
                return;
            }

            // The hold target is removed before the velocity is set, so the next physics step no
            // longer steers the body and the throw velocity stands.
            holdTargets.Remove(rig);
            if (ShouldSimulate(rig))
            {
                rig.velocity = new Vector2(vx, vy);
            }
        }

        internal static void SimulateHolds()
        {
            // Iterates over a copy because entries are removed inside the loop.
            foreach (var kv in holdTargets.ToList())
            {
                if (kv.Key == null)
                {
                    holdTargets.Remove(kv.Key);
                    continue;
                }

                Rigidbody2D rig = kv.Key;
                Vector2 target = kv.Value;
                // Speed is proportional to the gap. A body 2 units from its target gets 30
                // units/s, and spin loses 10% each physics step.
                rig.velocity = (target - rig.position) * 15f;
                rig.angularVelocity *= 0.9f;
            }
        }

        private static readonly Dictionary<Rigidbody2D, Vector2> holdTargets = new Dictionary<Rigidbody2D, Vector2>();

        public static void ClearAll()
        {
            holdTargets.Clear();
        }
    }

    internal class AirSimulator : MonoBehaviour
    {
        private void FixedUpdate()
        {
            AirThrower.SimulateHolds();
        }
    }

    // One Air hold. The piece follows the cursor's CURRENT position (+ the grab
    // offset) via a networked target sent every few frames. When the hold ends
    // the velocity is whatever the cursor did over the last moments, scaled.
    internal class AirHold : MonoBehaviour
    {
        private Player player;
        private Rigidbody2D rig;
        private string path;
        private Vector2 offset;
        private float endsAt;
        private float nextSend;
        private LineRenderer tether;

        public void Begin(Player p, Rigidbody2D target, float seconds)
        {
            player = p;
            rig = target;
            path = MapPieces.PathOf(target.transform);
            // The grab offset keeps the body from snapping its centre onto the cursor. It is
            // capped at 0.6 units, so (1.2, 0) becomes (0.6, 0).
            offset = target.position - Aim.CursorPoint(p);
            // Cap the grab distance.
            if (offset.magnitude > 0.6f)
            {
                offset = offset.normalized * 0.6f;
            }

            endsAt = Time.time + seconds;

            // A tether from the caster to the held piece.
            tether = gameObject.AddComponent<LineRenderer>();
            tether.material = new Material(Shader.Find("Sprites/Default"));
            tether.positionCount = 2;
            tether.sortingOrder = 100;
            tether.startColor = new Color(0.85f, 0.95f, 1f, 0.8f);
            tether.endColor = new Color(0.85f, 0.95f, 1f, 0.1f);
            tether.startWidth = 0.12f;
            tether.endWidth = 0.04f;
        }

        private void Update()
        {
            // A lost body or a dead caster ends the hold without a throw. A body still there is
            // let go where it is, so no machine keeps steering it to the last target.
            if (rig == null || player.data.dead)
            {
                if (rig != null)
                {
                    NetworkingManager.RPC(typeof(AirThrower), nameof(AirThrower.RPC_Throw), path, 0f, 0f);
                }
                Destroy(this);
                return;
            }

            Vector2 cursor = Aim.CursorPoint(player);
            Vector2 target = cursor + offset;

            // Keeps about the last 0.12 s of cursor positions; the oldest one starts the throw's
            // velocity window.
            history.Enqueue(new KeyValuePair<float, Vector2>(Time.time, cursor));
            while (history.Count > 0 && Time.time - history.Peek().Key > 0.12f)
            {
                history.Dequeue();
            }

            tether.SetPosition(0, rig.position);
            tether.SetPosition(1, player.transform.position);

            if (Time.time >= nextSend)
            {
                // Targets go out at most every 0.04 s, about 25 per second.
                nextSend = Time.time + 0.04f;
                NetworkingManager.RPC(typeof(AirThrower), nameof(AirThrower.RPC_Hold), path, target.x, target.y);
            }

            if (Time.time >= endsAt)
            {
                Throw(cursor);
            }
        }

        private void Throw(Vector2 cursor)
        {
            Vector2 velocity = Vector2.zero;
            if (history.Count > 1)
            {
                var first = history.Peek();
                // The 0.02 s floor stops a tiny time span from producing a huge speed.
                float span = Mathf.Max(0.02f, Time.time - first.Key);
                // Example: the cursor moves 1.2 units in 0.1 s at power 1, giving 12 × 1.6 = 19.2
                // units/s. With one sample or fewer the velocity stays zero, and the body is
                // dropped in place.
                velocity = (cursor - first.Value) / span * AirThrower.ThrowMultiplier * ElementRegistry.Power(player, Element.Air);
                velocity = Vector2.ClampMagnitude(velocity, AirThrower.MaxThrowSpeed);
            }

            NetworkingManager.RPC(typeof(AirThrower), nameof(AirThrower.RPC_Throw), path, velocity.x, velocity.y);

            // Fast throws are watched for a long-range hit.
            if (velocity.magnitude > 8f)
            {
                SnipeWatch.Track(player, rig);
            }

            Destroy(this);
        }

        private void OnDestroy()
        {
            if (tether != null)
            {
                Destroy(tether.material);
                Destroy(tether);
            }
        }

        private readonly Queue<KeyValuePair<float, Vector2>> history = new Queue<KeyValuePair<float, Vector2>>();
    }

    // Air's snipe judge: tracks a thrown piece's flight distance and announces a
    // snipe if it hits an enemy far enough from where it was thrown.
    internal class SnipeWatch : MonoBehaviour
    {
        public const float SnipeDistance = 28f;

        private Player thrower;
        private Rigidbody2D rig;
        private Vector2 origin;
        private float endsAt;

        public static void Track(Player thrower, Rigidbody2D rig)
        {
            // A second throw of the same body reuses its watch and restarts the origin and the 4 s
            // window.
            SnipeWatch watch = rig.gameObject.GetComponent<SnipeWatch>() ?? rig.gameObject.AddComponent<SnipeWatch>();
            watch.thrower = thrower;
            watch.rig = rig;
            watch.origin = rig.position;
            watch.endsAt = Time.time + 4f;
        }

        private void Update()
        {
            if (rig == null || thrower == null || Time.time > endsAt)
            {
                Destroy(this);
                return;
            }

            // Contact counts only while the body moves at 5 units/s or more, so a piece resting
            // against an enemy never scores.
            if (rig.velocity.magnitude < 5f)
            {
                return;
            }

            // Example: collider extents (1, 1) give 1.1 + 1.41 ≈ 2.51. With no collider the radius
            // is 1.6.
            float radius = 1.1f + Mathf.Max(rig.GetComponent<Collider2D>() != null ? rig.GetComponent<Collider2D>().bounds.extents.magnitude : 0.5f, 0.5f);

            foreach (Player target in PlayerManager.instance.players)
            {
                if (target == null || target.data.dead || target.teamID == thrower.teamID)
                {
                    continue;
                }

                if (Vector2.Distance(target.transform.position, rig.position) > radius)
                {
                    continue;
                }

                // Straight-line distance from the throw point, not the length of the flight path.
                float dist = Vector2.Distance(origin, rig.position);
                if (dist >= SnipeDistance)
                {
                    MomentBanner.Show("SNIPED! (" + Mathf.RoundToInt(dist) + "m)", thrower, new Color(0.85f, 0.95f, 1f));
                    ChallengeTracker.Report(thrower, ChallengeId.Snipe, 1);
                }

                // The first enemy reached ends the watch whether or not it was far enough, so one
                // throw scores at most once.
                Destroy(this);
                return;
            }
        }
    }
}
