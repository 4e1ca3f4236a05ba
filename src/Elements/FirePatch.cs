using System.Collections.Generic;
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Elements
{
    // The Fire element's lingering hazard: a wall of flame along a surface. Anyone
    // crossing it catches fire; the owner's own copies pass through harmlessly.
    internal class FirePatch : MonoBehaviour
    {
        private const int MaxPatches = 40; // cap the visual clutter in busy fights
        private static readonly List<FirePatch> live = new List<FirePatch>();

        private Player owner;
        private Player ignore;
        private float radius;
        private float endsAt;
        private float lifetime;
        private float burnSeconds;
        private readonly List<SpriteRenderer> flames = new List<SpriteRenderer>();
        private readonly List<float> seeds = new List<float>();
        private float nextCheck;

        public static void Spawn(Player owner, Vector3 pos, float radius, float seconds, float burnSeconds, Player ignore = null)
        {
            Spawn(owner, pos, Vector2.up, radius, seconds, burnSeconds, ignore);
        }

        // normal: the surface the flame stands on, so it coats a floor, wall or ceiling
        // alike. The patch's own +Y axis is turned to face that normal and its width
        // runs along it both ways.
        public static void Spawn(Player owner, Vector3 pos, Vector2 normal, float radius, float seconds, float burnSeconds, Player ignore = null)
        {
            // At the cap, the oldest patch is destroyed and taken out of the list at once: Destroy
            // is deferred, and another spawn in the same frame must reach the next oldest.
            if (live.Count >= MaxPatches && live[0] != null)
            {
                Destroy(live[0].gameObject);
                live.RemoveAt(0);
            }
            // A near-zero normal falls back to up, so normalized never sees a zero vector.
            if (normal.sqrMagnitude < 0.01f)
            {
                normal = Vector2.up;
            }
            var go = new GameObject("FirePatch");
            go.transform.position = pos;
            // Update tests hits in this rotated local space, so the hit box follows floors, walls
            // and ceilings alike.
            go.transform.rotation = Quaternion.FromToRotation(Vector3.up, normal.normalized);
            var fp = go.AddComponent<FirePatch>();
            fp.owner = owner;
            fp.ignore = ignore;
            fp.radius = radius;
            fp.lifetime = seconds;
            fp.endsAt = Time.time + seconds;
            fp.burnSeconds = burnSeconds;
            fp.Build();
            live.Add(fp);
        }

        public static void ClearAll()
        {
            foreach (var fp in live.ToArray())
            {
                if (fp != null)
                {
                    Destroy(fp.gameObject);
                }
            }
            live.Clear();
        }

        private void Build()
        {
            // Radius 1.5 gives 6 flames. Radius 0.5 gives the minimum of 3, and radius 3 gives the
            // maximum of 10.
            int count = Mathf.Clamp(Mathf.RoundToInt(radius * 4f), 3, 10);
            for (int i = 0; i < count; i++)
            {
                var go = new GameObject("Flame");
                go.transform.SetParent(transform, false);
                var sr = go.AddComponent<SpriteRenderer>();
                sr.sprite = i % 3 == 0 ? ArtSprites.SoftCircle : ArtSprites.Shard;
                sr.sortingOrder = 40;
                flames.Add(sr);
                // Each flame gets its own seed so the flames don't flicker in step.
                seeds.Add(Random.value * 10f);
            }
        }

        private void Update()
        {
            float remaining = endsAt - Time.time;
            // The patch also goes once its owner is gone, since burn damage needs the owner.
            if (remaining <= 0f || owner == null)
            {
                Destroy(gameObject);
                return;
            }
            // Fades out over the last 0.4 s. The fade-in starts at 0.3 and reaches full after
            // about 0.1 s. With a 3 s lifetime and 0.05 s elapsed, the fade is 0.05/0.15 + 0.3 =
            // 0.63.
            float fade = Mathf.Clamp01(remaining / 0.4f) * Mathf.Clamp01((lifetime - remaining) / 0.15f + 0.3f);
            for (int i = 0; i < flames.Count; i++)
            {
                // Guards the division when there is only one flame.
                float t = flames.Count == 1 ? 0f : (float)i / (flames.Count - 1);
                float x = Mathf.Lerp(-radius, radius, t) * 0.9f; // tucked in under the ledges
                float flicker = 0.5f + 0.5f * Mathf.PerlinNoise(seeds[i], Time.time * 4f);
                var flame = flames[i].transform;
                flame.localPosition = new Vector3(x, flicker * 0.35f, 0f);
                flame.localScale = new Vector3(0.45f, 0.6f + flicker * 0.7f, 1f);
                Color c = Color.Lerp(new Color(1f, 0.35f, 0.1f), new Color(1f, 0.85f, 0.3f), flicker);
                c.a = 0.85f * fade;
                flames[i].color = c;
            }
            if (Time.time < nextCheck)
            {
                return;
            }
            // Hits are checked five times a second, not every frame. Ignite is repeated on each
            // check while a player stays inside.
            nextCheck = Time.time + 0.2f;
            float dps = ElementHits.BurnDps(owner);
            foreach (var p in PlayerManager.instance.players)
            {
                if (p == null || p.data.dead || p == ignore || p.teamID == owner.teamID)
                {
                    continue; // friendlies (and the owner's echoes) run through it
                }
                // The box is 2 * radius wide along the surface and runs from 0.6 below the surface
                // to 1.8 above it.
                Vector2 local = transform.InverseTransformPoint(p.transform.position);
                if (Mathf.Abs(local.x) <= radius && local.y > -0.6f && local.y < 1.8f)
                {
                    ElementStatus.For(p).Ignite(owner, dps, burnSeconds + 1f);
                }
            }
        }

        private void OnDestroy()
        {
            // This keeps the live list in sync however the patch goes: expiry, the cap, or
            // ClearAll.
            live.Remove(this);
        }
    }
}
