using System.Collections.Generic;
using HarmonyLib;
using TordeMex.Challenges;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Elements
{
    // The Unmake element: blocking erases the map wherever you point, and what it
    // erases is how you kill. The piece vanishes and anyone standing on it falls
    // into the void; every killing fall is attributed to the caster.
    public class VoidCaster : MonoBehaviour
    {
        public const float MaxPieceSize = 16f;
        public const float TargetReach = 1.5f;
        public const float SplashPerPower = 4f; // bonus radius around the erased piece

        /// <summary>
        /// Maps each victim to the caster and the time of tagging.
        /// </summary>
        private static readonly Dictionary<Player, KeyValuePair<Player, float>> voided =
            new Dictionary<Player, KeyValuePair<Player, float>>();
        private const float VoidKillWindow = 4f;

        private Player player;
        private Block block;

        public static void Ensure(Player p)
        {
            if (p.GetComponent<VoidCaster>() != null)
            {
                return;
            }
            var c = p.gameObject.AddComponent<VoidCaster>();
            c.player = p;
            c.block = p.data.block;
            // OnDestroy unsubscribes, so a destroyed caster leaves no handler on the block.
            c.block.BlockAction += c.OnBlock;
        }

        private void OnDestroy()
        {
            if (block != null)
            {
                block.BlockAction -= OnBlock;
            }
        }

        private void OnBlock(BlockTrigger.BlockTriggerType trigger)
        {
            if (trigger != BlockTrigger.BlockTriggerType.Default)
            {
                return; // only the block button unmakes
            }
            // Only the caster's own client picks targets; the result travels to everyone as paths.
            if (player.data.dead || player.data.view == null || !player.data.view.IsMine)
            {
                return;
            }
            if (ElementRegistry.Copies(player, "Unmake") == 0)
            {
                return;
            }
            float power = ElementRegistry.Power(player, Element.Void);
            Vector2 aim = Aim.CursorPoint(player);
            Transform target = MapPieces.FindNear(aim, TargetReach);
            if (target == null)
            {
                EpicGamerPlugin.Log("Unmake: no solid map piece near " + aim);
                return;
            }
            EpicGamerPlugin.Log("Unmake: erasing '" + target.name + "' at " + aim);
            // The aimed piece is always first. Pieces are sent as path strings and resolved again
            // on each client.
            var paths = new List<string> { MapPieces.PathOf(target) };
            // Power 1 gives no splash and power 1.5 gives 2. Into the Void adds 3 on top.
            float splash = (power - 1f) * SplashPerPower;
            if (ChallengeList.HasCard(player, "Into the Void"))
            {
                splash += 3f;
            }
            if (splash > 0.1f)
            {
                Transform root = MapPieces.MapRoot();
                // The splash circle centres on the aim point, not on the target piece.
                foreach (var col in Physics2D.OverlapCircleAll(aim, splash))
                {
                    if (!MapPieces.IsSolidPiece(col, root))
                    {
                        continue; // solid map pieces only
                    }
                    var sz = col.bounds.size;
                    if (sz.x > MaxPieceSize || sz.y > MaxPieceSize)
                    {
                        continue; // floors and hulls only, never the borders
                    }
                    Transform piece = MapPieces.PieceOf(col, root);
                    if (piece == target)
                    {
                        continue;
                    }
                    string piecePath = MapPieces.PathOf(piece);
                    // Several colliders can belong to one piece; this check keeps its path from
                    // being added twice.
                    if (!paths.Contains(piecePath))
                    {
                        paths.Add(piecePath);
                    }
                    // At most 6 paths, the target included.
                    if (paths.Count >= 6)
                    {
                        break;
                    }
                }
            }
            NetworkingManager.RPC(typeof(VoidCaster), nameof(RPC_Erase),
                player.playerID, paths.ToArray());
        }

        // Vanishes the saved pieces on every client; the VoidCollapse decides when
        // each piece actually goes.
        [UnboundRPC]
        public static void RPC_Erase(int playerId, string[] paths)
        {
            Player owner = null;
            foreach (var p in PlayerManager.instance.players)
            {
                if (p.playerID == playerId)
                {
                    owner = p;
                }
            }
            foreach (var path in paths)
            {
                Transform piece = MapPieces.Resolve(path);
                // Inactive pieces and pieces already collapsing are skipped, so a repeated erase
                // neither stacks a second VoidCollapse nor re-tags players.
                if (piece == null || !piece.gameObject.activeSelf ||
                    piece.GetComponent<VoidCollapse>() != null)
                {
                    continue;
                }
                // With no matching owner, the piece still collapses but nobody is tagged.
                if (owner != null)
                {
                    MarkStandingEnemies(owner, piece);
                }
                piece.gameObject.AddComponent<VoidCollapse>();
            }
        }

        // Anyone standing on the piece or just above it carries the caster's tag: the
        // very next void death in the window is theirs. Applied in RPC_Erase on every
        // client, so the killer-dependent surfaces agree everywhere.
        private static void MarkStandingEnemies(Player caster, Transform piece)
        {
            var cols = piece.GetComponentsInChildren<Collider2D>();
            if (cols.Length == 0)
            {
                return;
            }
            // Bounds are seeded from the first collider; starting from a default Bounds would
            // stretch it to the origin.
            var bounds = cols[0].bounds;
            foreach (var col in cols)
            {
                bounds.Encapsulate(col.bounds);
            }
            foreach (var p in PlayerManager.instance.players)
            {
                if (p == null || p.data.dead || p.teamID == caster.teamID)
                {
                    continue;
                }
                Vector3 at = p.transform.position;
                // The zone is the piece's width plus 0.5 on each side, from 0.5 below its top up
                // to 3 above it.
                if (at.x >= bounds.min.x - 0.5f && at.x <= bounds.max.x + 0.5f &&
                    at.y >= bounds.max.y - 0.5f && at.y <= bounds.max.y + 3f)
                {
                    // A later erase overwrites an earlier caster's tag.
                    voided[p] = new KeyValuePair<Player, float>(caster, Time.time);
                }
            }
        }

        // The token owner when this death happened within a few seconds of an
        // unmade-fall that carried that player; consumed (each death belongs once).
        public static Player WhoVoided(Player dead)
        {
            if (dead == null || !voided.TryGetValue(dead, out var entry))
            {
                return null;
            }
            // The entry is removed even when it has expired, so a stale tag never credits a later
            // death.
            voided.Remove(dead);
            return Time.time - entry.Value <= VoidKillWindow ? entry.Key : null;
        }

        // Restoring brings the erased map back whole, colliders and scale and look,
        // and every pending void-fall is forgotten with it.
        private static readonly List<Erased> erased = new List<Erased>();

        private struct Erased
        {
            public GameObject Piece;
            public Vector3 Scale;
        }

        internal static void Remember(GameObject piece, Vector3 scale)
        {
            erased.Add(new Erased { Piece = piece, Scale = scale });
        }

        public static void RestoreAll()
        {
            foreach (var e in erased)
            {
                // Pieces destroyed since they were remembered are skipped.
                if (e.Piece == null)
                {
                    continue;
                }
                var collapse = e.Piece.GetComponent<VoidCollapse>();
                if (collapse != null)
                {
                    // Removing VoidCollapse lets a later RPC_Erase collapse this piece again,
                    // since that RPC skips pieces that still carry one.
                    Destroy(collapse);
                }
                e.Piece.transform.localScale = e.Scale;
                e.Piece.SetActive(true);
                // includeInactive is true, so colliders on inactive children are turned back on
                // too.
                foreach (var col in e.Piece.GetComponentsInChildren<Collider2D>(true))
                {
                    col.enabled = true;
                }
            }
            erased.Clear();
            voided.Clear();
        }
    }
}
