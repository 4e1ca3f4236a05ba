/*
 * Lets map pieces be moved and then put back, keeping every client in step. Each child of the
 * current map is named by its chain of sibling indices from the map root: PathOf builds that
 * string and Resolve walks it back to a transform. RPC_Grab tints a piece while it is held.
 * RPC_Move stores a target pose, and a MapSmoother created on first use eases the piece toward
 * that pose every frame. All the static collections are shared. Remember saves each piece's first
 * position, so RestoreAll can put it back and wipe the rest of the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using TordeMex.Challenges;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Elements
{
    // Move-anything infrastructure: children of a live map are addressed by their
    // index path from the map root, which every client shares. The grabber pushes
    // positions ~20x a second, everyone else smooths toward them.
    public static class MapPieces
    {
        /// <summary>
        /// The first position seen for each piece. It is written once, so later moves never
        /// overwrite it.
        /// </summary>
        private static readonly Dictionary<Transform, Vector3> original = new Dictionary<Transform, Vector3>();
        /// <summary>
        /// The last pose received for each piece. An entry is removed once the piece arrives there
        /// or the piece is destroyed.
        /// </summary>
        private static readonly Dictionary<Transform, Vector3> targets = new Dictionary<Transform, Vector3>();
        private static readonly HashSet<Transform> held = new HashSet<Transform>();
        /// <summary>
        /// Each renderer's color from before the highlight, so un-highlighting gives back the exact
        /// color.
        /// </summary>
        private static readonly Dictionary<SpriteRenderer, Color> tints = new Dictionary<SpriteRenderer, Color>();
        private static MapSmoother smoother;

        // The current battle map's piece root.
        internal static Transform MapRoot()
        {
            MapManager manager = MapManager.instance;
            // With no map loaded every lookup gets null, and callers treat that as nothing to
            // find.
            if (manager == null || manager.currentMap == null || manager.currentMap.Map == null)
            {
                return null;
            }

            return manager.currentMap.Map.transform;
        }

        // The first map piece under a point: a solid, non-dynamic collider below the
        // map root, not a player's, and no bigger than maxSize.
        public static Transform FindAt(Vector2 point, float maxSize)
        {
            Transform root = MapRoot();
            if (root == null)
            {
                return null;
            }

            foreach (Collider2D col in Physics2D.OverlapPointAll(point))
            {
                // Skips triggers, the root itself and anything outside the live map.
                if (col == null || col.isTrigger || col.transform == root || !col.transform.IsChildOf(root))
                {
                    continue;
                }

                // Dynamic bodies are skipped here. AirThrower's own search is the one that picks
                // them.
                if (col.attachedRigidbody != null && col.attachedRigidbody.bodyType == RigidbodyType2D.Dynamic)
                {
                    continue;
                }

                if (col.GetComponentInParent<Player>() != null)
                {
                    continue;
                }

                // Too big to drag.
                Vector3 rawSize = col.bounds.size;
                // Each world-space axis is checked on its own. A 20 by 2 bar fails when maxSize is
                // 16.
                if (rawSize.x > maxSize || rawSize.y > maxSize)
                {
                    continue;
                }

                // Returns the first collider that qualifies in OverlapPointAll's order, not the
                // nearest one.
                return col.transform;
            }

            return null;
        }

        // A map piece you can drag: a solid, enabled collider below the map root
        // that is neither a dynamic body nor part of a player.
        internal static bool IsSolidPiece(Collider2D col, Transform root)
        {
            // Unlike FindAt, this also rejects disabled colliders.
            if (col == null || root == null || col.isTrigger || !col.enabled)
            {
                return false;
            }

            if (col.transform == root || !col.transform.IsChildOf(root))
            {
                return false;
            }

            if (col.attachedRigidbody != null && col.attachedRigidbody.bodyType == RigidbodyType2D.Dynamic)
            {
                return false;
            }

            return col.GetComponentInParent<Player>() == null;
        }

        // The drag-unit for a collider: walks up its parents, stopping at the map
        // root or at any parent holding several colliders (which would grab the
        // whole map).
        internal static Transform PieceOf(Collider2D col, Transform root)
        {
            Transform piece = col.transform;
            // Climbs while the parent's subtree holds at most one collider. A collider alone under
            // a group node lifts the group. If the group holds two colliders, the climb stops at
            // the child.
            while (piece.parent != null && piece.parent != root && piece.parent.GetComponentsInChildren<Collider2D>().Length <= 1)
            {
                piece = piece.parent;
            }

            return piece;
        }

        // Map piece at a point, or else the nearest one within `reach`.
        public static Transform FindNear(Vector2 point, float reach)
        {
            Transform root = MapRoot();
            if (root == null)
            {
                return null;
            }

            // A piece directly under the point wins over any nearby piece.
            foreach (Collider2D col in Physics2D.OverlapPointAll(point))
            {
                if (IsSolidPiece(col, root))
                {
                    return PieceOf(col, root);
                }
            }

            Collider2D best = null;
            float bestDist = float.MaxValue;
            foreach (Collider2D col in Physics2D.OverlapCircleAll(point, reach))
            {
                if (!IsSolidPiece(col, root))
                {
                    continue;
                }

                // Measures to the nearest point of the bounds rather than the center, so a long
                // piece's edge counts. A point inside the bounds gives 0.
                float d = Vector2.Distance(col.bounds.ClosestPoint(point), point);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = col;
                }
            }

            return best != null ? PieceOf(best, root) : null;
        }

        public static string PathOf(Transform t)
        {
            Transform root = MapRoot();
            List<int> indices = new List<int>();
            // If t is not under the root, or no map is loaded, the walk runs to the top of the
            // hierarchy.
            for (; t != null && t != root; t = t.parent)
            {
                indices.Add(t.GetSiblingIndex());
            }

            // The indices are collected leaf-first and then reversed. Child 0 of the root's child
            // 3 becomes "3/0", which is the order Resolve walks.
            indices.Reverse();
            // The root itself gives an empty string, and Resolve rejects that.
            return string.Join("/", indices.Select(i => i.ToString()).ToArray());
        }

        internal static Transform Resolve(string path)
        {
            Transform t = MapRoot();
            if (t == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            foreach (string part in path.Split('/'))
            {
                // A part that is not a number, or an index past the child count, gives null. This
                // drops paths that no longer match the map.
                if (!int.TryParse(part, out int index) || index >= t.childCount)
                {
                    return null;
                }

                t = t.GetChild(index);
            }

            return t;
        }

        public static void Remember(Transform t)
        {
            if (t != null && !original.ContainsKey(t))
            {
                // Only the first call for a piece records anything.
                original[t] = t.position;
            }
        }

        [UnboundRPC]
        public static void RPC_Grab(string path, bool grabbing)
        {
            Transform t = Resolve(path);
            if (t == null)
            {
                return;
            }

            // Remembering here covers pieces that only ever move on remote clients, so RestoreAll
            // can return them too.
            Remember(t);
            if (grabbing)
            {
                held.Add(t);
            }
            else
            {
                held.Remove(t);
            }

            Highlight(t, grabbing);
        }

        [UnboundRPC]
        public static void RPC_Move(string path, float x, float y)
        {
            Transform t = Resolve(path);
            if (t == null)
            {
                return;
            }

            Remember(t);
            // Only x and y come over the network. The piece keeps its own z.
            targets[t] = new Vector3(x, y, t.position.z);

            // The smoother is built on the first move and kept across scene loads through
            // DontDestroyOnLoad.
            if (smoother == null)
            {
                var go = new GameObject("MapPieceSmoother");
                UnityEngine.Object.DontDestroyOnLoad(go);
                smoother = go.AddComponent<MapSmoother>();
            }
        }

        public static void RestoreAll()
        {
            foreach (var kv in original)
            {
                if (kv.Key != null)
                {
                    // Positions are set directly. The targets are cleared afterwards so the
                    // smoother does not drag pieces away again.
                    kv.Key.position = kv.Value;
                    Highlight(kv.Key, false);
                }
            }

            original.Clear();
            targets.Clear();
            held.Clear();
        }

        // Halves the distance to the last synced pose each frame.
        internal static void Smooth()
        {
            // Iterates over a copy, because entries are removed inside the loop.
            foreach (var kv in targets.ToList())
            {
                if (kv.Key == null)
                {
                    targets.Remove(kv.Key);
                    continue;
                }

                // Each frame covers half the remaining gap: 4 units becomes 2, then 1, then 0.5.
                // The entry is dropped once the piece is within 0.01 units.
                kv.Key.position = Vector3.Lerp(kv.Key.position, kv.Value, 0.5f);
                if ((kv.Key.position - kv.Value).sqrMagnitude < 0.0001f)
                {
                    targets.Remove(kv.Key);
                }
            }
        }

        private static void Highlight(Transform t, bool on)
        {
            foreach (SpriteRenderer sr in t.GetComponentsInChildren<SpriteRenderer>())
            {
                if (on)
                {
                    if (!tints.ContainsKey(sr))
                    {
                        tints[sr] = sr.color;
                    }

                    // The tint always mixes from the saved color, so grabbing twice does not
                    // deepen it.
                    sr.color = Color.Lerp(tints[sr], new Color(1f, 0.8f, 0.45f), 0.45f);
                }
                else if (tints.ContainsKey(sr))
                {
                    sr.color = tints[sr];
                    tints.Remove(sr);
                }
            }
        }
    }

    // Smooths grabbed pieces toward their last network pose between syncs.
    internal class MapSmoother : MonoBehaviour
    {
        /// <summary>
        /// Runs once per rendered frame, so how fast pieces settle depends on the frame rate.
        /// </summary>
        private void Update()
        {
            MapPieces.Smooth();
        }
    }
}
