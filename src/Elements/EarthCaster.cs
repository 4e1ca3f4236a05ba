using Photon.Pun;
using TordeMex.Challenges;
using UnboundLib;
using UnboundLib.Networking;
using UnityEngine;

namespace TordeMex.Elements
{
    // Earth magic: block on a map piece under the cursor and drag it around with
    // your cursor for a while. The piece keeps its real collider, so a dragged
    // block is a solid wall. With no piece to grab, Raise Earth spawns a
    // temporary platform at the cursor. One Earth caster per player.
    public class EarthCaster : MonoBehaviour
    {
        public const float DragSeconds = 1.0f;
        public const float MaxPieceSize = 16f;
        public const float PlatformWidth = 4f;
        public const float PlatformHeight = 0.8f;
        public const float PlatformSeconds = 5f;

        public static void Ensure(Player p)
        {
            if (p.GetComponent<EarthCaster>() != null)
            {
                return;
            }

            // Adding a second caster would subscribe OnBlock twice, so an existing one ends the
            // call.
            var c = p.gameObject.AddComponent<EarthCaster>();
            c.player = p;
            c.block = p.data.block;
            c.block.BlockAction += c.OnBlock;
        }

        private Player player;
        private Block block;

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
                return;
            }

            // Only the owner casts; the results reach other clients through RPCs.
            if (player.data.dead || player.data.view == null || !player.data.view.IsMine)
            {
                return;
            }

            int drag = ElementRegistry.Copies(player, "Tectonic Grip");
            int raise = ElementRegistry.Copies(player, "Raise Earth");
            // With no copies of either card, blocking does nothing.
            if (drag + raise == 0)
            {
                return;
            }

            float power = ElementRegistry.Power(player, Element.Earth);
            // Landslide challenge card: longer drags and bigger, longer-lived platforms.
            float landslideMultiplier = ChallengeList.HasCard(player, "Landslide") ? 1.5f : 1f;
            Vector2 cursor = Aim.CursorPoint(player);

            if (drag > 0)
            {
                // The size limit grows with power, e.g. power 1.25 allows pieces up to 20 units.
                Transform target = MapPieces.FindAt(cursor, MaxPieceSize * power);
                if (target != null)
                {
                    // More copies hold the piece longer.
                    float dragSeconds = (DragSeconds + 0.5f * (drag - 1)) * power * landslideMultiplier;
                    gameObject.AddComponent<EarthDrag>().Begin(player, target, cursor, dragSeconds);
                    ChallengeTracker.NoteEarth(player);
                    // Dragging takes priority; a successful grab never also raises a platform.
                    return;
                }
            }

            if (raise > 0)
            {
                // Example: 2 copies at power 1 give 5.5 units, and 8.25 with Landslide. Height
                // stays the fixed PlatformHeight.
                float width = (PlatformWidth + 1.5f * (raise - 1)) * power * landslideMultiplier;
                float platformSeconds = PlatformSeconds * power * landslideMultiplier;
                // Sent to all clients so each one spawns the platform from the same values.
                NetworkingManager.RPC(typeof(EarthCaster), nameof(RPC_Raise), player.playerID, cursor.x, cursor.y, width, platformSeconds);
                ChallengeTracker.NoteEarth(player);
            }
        }

        [UnboundRPC]
        public static void RPC_Raise(int playerId, float x, float y, float width, float seconds)
        {
            EarthPlatform.Spawn(new Vector2(x, y), width, PlatformHeight, seconds);
        }
    }

    // Per-cast drag loop: the piece follows the cursor with a fixed grab offset,
    // sent ~20x/sec and smoothed on every other client. Ends when the drag time
    // runs out (or the caster dies) and sends the piece's final spot.
    internal class EarthDrag : MonoBehaviour
    {
        private Player player;
        private Transform piece;
        private string path;
        private Vector2 offset;
        private float endsAt;
        private float nextSend;

        public void Begin(Player p, Transform target, Vector2 cursor, float seconds)
        {
            player = p;
            piece = target;
            path = MapPieces.PathOf(target);
            offset = (Vector2)target.position - cursor;
            endsAt = Time.time + seconds;

            // Recorded before the first move so RestoreAll can return the piece to its starting
            // spot.
            MapPieces.Remember(target);
            NetworkingManager.RPC(typeof(MapPieces), nameof(MapPieces.RPC_Grab), path, true);
        }

        private void Update()
        {
            if (piece == null || player == null || player.data.dead)
            {
                Finish();
                return;
            }

            Vector2 target = Aim.CursorPoint(player) + offset;
            // The owner moves the piece directly every frame; other clients get updates every 0.05
            // s and smooth toward them.
            piece.position = new Vector3(target.x, target.y, piece.position.z);

            if (Time.time >= nextSend)
            {
                nextSend = Time.time + 0.05f;
                // Sent to others only; a smoother target on the owner would pull the piece back
                // toward an older pose.
                NetworkingManager.RPC_Others(typeof(MapPieces), nameof(MapPieces.RPC_Move), path, target.x, target.y);
            }

            if (Time.time >= endsAt)
            {
                Finish();
            }
        }

        private void Finish()
        {
            if (piece != null)
            {
                // The exact final pose is sent before the release so every client settles on the
                // same spot.
                NetworkingManager.RPC_Others(typeof(MapPieces), nameof(MapPieces.RPC_Move), path, piece.position.x, piece.position.y);
                NetworkingManager.RPC(typeof(MapPieces), nameof(MapPieces.RPC_Grab), path, false);
            }

            Destroy(this);
        }
    }
}
