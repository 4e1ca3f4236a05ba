/*
 * Plays a short puff effect. Spawn builds twelve soft circles aimed in evenly spaced directions
 * with a little random jitter. Update moves them outward on an ease-out curve while they swell and
 * fade, and destroys the whole cloud once 0.6 seconds have passed.
 */
using System.Collections.Generic;
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Elements
{
    // The visual of one VenomSplash: a green puff that blooms and fades over ~0.6 s.
    // (damage and poison are decided by the holders' hit hooks; this is the cloud seen)
    internal class VenomCloud : MonoBehaviour
    {
        private readonly List<SpriteRenderer> puffs = new List<SpriteRenderer>();
        private readonly List<Vector3> dirs = new List<Vector3>();
        private float radius;
        private float t;

        public static void Spawn(Vector3 at, float radius)
        {
            var go = new GameObject("VenomCloud");
            go.transform.position = at;
            var cloud = go.AddComponent<VenomCloud>();
            cloud.radius = radius;
            for (int i = 0; i < 12; i++)
            {
                var p = new GameObject("Puff");
                p.transform.SetParent(go.transform, false);
                var sr = p.AddComponent<SpriteRenderer>();
                sr.sprite = ArtSprites.SoftCircle;
                sr.sortingOrder = 45;
                cloud.puffs.Add(sr);
                // Twelve steps of 30 degrees each, jittered by up to 0.2 radians.
                float a = i * Mathf.PI * 2f / 12f + Random.Range(-0.2f, 0.2f);
                cloud.dirs.Add(new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f));
            }
        }

        private void Update()
        {
            t += Time.deltaTime;
            float grow = Mathf.Clamp01(t / 0.6f);
            for (int i = 0; i < puffs.Count; i++)
            {
                // Ease-out: at t = 0.3 s grow is 0.5, so each puff sits at 0.75 of the radius.
                puffs[i].transform.localPosition = dirs[i] * radius * (1f - (1f - grow) * (1f - grow));
                // Scale rises from 1.2 to 2.7 while alpha falls from 0.6 to 0.
                puffs[i].transform.localScale = Vector3.one * (1.2f + grow * 1.5f);
                puffs[i].color = new Color(0.45f, 1f, 0.3f, 0.6f * (1f - grow));
            }
            if (grow >= 1f)
            {
                Destroy(gameObject);
            }
        }
    }
}
