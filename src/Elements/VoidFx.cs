/*
 * Animates a platform collapsing into the void, together with a small inward particle burst.
 * Adding VoidCollapse to a platform passes its scale to VoidCaster.Remember, disables its
 * colliders and spawns a VoidBurst at its visual center. Over 0.35 seconds it then shrinks the
 * platform and tints it dark purple before deactivating it. VoidBurst is a standalone object that
 * pulls 14 motes into its center over 0.45 seconds and then destroys itself.
 */
using System.Collections.Generic;
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Elements
{
    // The platform collapsing into the void: a quick scale-down + darkening.
    internal class VoidCollapse : MonoBehaviour
    {
        private const float Seconds = 0.35f;
        private Vector3 startScale;
        private float t;
        /// <summary>
        /// The original color of each child sprite, put back at the end so that the scale is the
        /// only lasting change.
        /// </summary>
        private readonly Dictionary<SpriteRenderer, Color> colors = new Dictionary<SpriteRenderer, Color>();

        private void Start()
        {
            startScale = transform.localScale;
            // This runs in Start, before Update first shrinks the object, so the scale passed
            // along is the unshrunk one.
            VoidCaster.Remember(gameObject, startScale);
            foreach (var r in GetComponentsInChildren<SpriteRenderer>()) colors[r] = r.color;
            // Colliders go off at once, so nothing can stand on or hit the platform while it
            // shrinks.
            foreach (var c in GetComponentsInChildren<Collider2D>()) c.enabled = false;
            // The burst appears at the center of the first child renderer's bounds if one exists,
            // otherwise at the transform position.
            VoidBurst.Spawn(GetComponentInChildren<Renderer>() != null
                ? GetComponentInChildren<Renderer>().bounds.center : transform.position);
        }

        private void Update()
        {
            // Scaled time, so the collapse slows or pauses along with the game.
            t += Time.deltaTime;
            var p = Mathf.Clamp01(t / Seconds);
            // Ease-in shrink: halfway through, at t = 0.175, the scale is 0.75 of the start, and
            // at the end it is zero.
            transform.localScale = startScale * (1f - p * p);
            foreach (var kv in colors)
                if (kv.Key != null)
                    kv.Key.color = Color.Lerp(kv.Value, new Color(0.15f, 0.02f, 0.25f, kv.Value.a), p);
            if (p >= 1f)
            {
                // Colors are restored before deactivation, while the scale stays at zero.
                foreach (var kv in colors) if (kv.Key != null) kv.Key.color = kv.Value;
                foreach (var c in GetComponentsInChildren<Collider2D>(true)) c.enabled = true;
                gameObject.SetActive(false);
                // Only this component is removed; the platform object remains, inactive.
                Destroy(this);
            }
        }
    }

    // Inward motes collapsing into a purple point.
    internal class VoidBurst : MonoBehaviour
    {
        public static void Spawn(Vector3 at)
        {
            var go = new GameObject("VoidBurst");
            go.transform.position = at;
            var burst = go.AddComponent<VoidBurst>();
            for (int i = 0; i < 14; i++)
            {
                var m = new GameObject("Mote");
                m.transform.SetParent(go.transform, false);
                var sr = m.AddComponent<SpriteRenderer>();
                // Every third mote, five of the fourteen, is a soft circle; the rest are shards.
                sr.sprite = i % 3 == 0 ? ArtSprites.SoftCircle : ArtSprites.Shard;
                sr.sortingOrder = 60;
                float a = Random.Range(0f, Mathf.PI * 2f);
                // Motes start at a random angle, 1.5 to 3.5 units from the center.
                float d = Random.Range(1.5f, 3.5f);
                var start = new Vector3(Mathf.Cos(a) * d, Mathf.Sin(a) * d, 0f);
                m.transform.localPosition = start;
                burst.motes.Add(sr);
                burst.starts.Add(start);
            }
        }

        private readonly List<SpriteRenderer> motes = new List<SpriteRenderer>();
        private readonly List<Vector3> starts = new List<Vector3>();
        private float t;

        private void Update()
        {
            t += Time.deltaTime;
            var p = Mathf.Clamp01(t / 0.45f);
            for (int i = 0; i < motes.Count; i++)
            {
                // The same ease-in as the collapse: motes start slowly, then rush into the center.
                motes[i].transform.localPosition = starts[i] * (1f - p * p);
                // Scale shrinks from 0.45 to 0.05, so motes are still faintly visible when the
                // object is destroyed.
                motes[i].transform.localScale = Vector3.one * (0.4f * (1f - p) + 0.05f);
                // Even motes are purple and odd ones near black; both fade only to half alpha.
                motes[i].color = i % 2 == 0
                    ? new Color(0.45f, 0.15f, 0.75f, 1f - p * 0.5f)
                    : new Color(0.05f, 0f, 0.1f, 1f - p * 0.5f);
            }
            if (p >= 1f) Destroy(gameObject);
        }
    }
}
