/*
 * Raises temporary rock platforms and crumbles them away. Spawn builds each platform at runtime as
 * a GameObject with a box collider and a tiled sprite, puts it on the layer of the map's static
 * colliders, and records it in a shared list capped at twelve. Every frame Update grows the
 * platform upward and shakes it in its last 0.6 seconds. When its time runs out it calls Crumble,
 * which drops falling chunks, and the whole object is destroyed 1.2 seconds later. ClearAll
 * destroys every platform still recorded in the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TordeMex.Elements
{
    internal class EarthPlatform : MonoBehaviour
    {
        /// <summary>
        /// Spawn enforces this cap by removing the oldest platform before it adds a new one.
        /// </summary>
        private const int MaxPlatforms = 12;
        /// <summary>
        /// Kept in spawn order, so index 0 is the oldest. Each platform removes itself in
        /// OnDestroy, except the oldest at the cap, which Spawn takes out at once.
        /// </summary>
        private static readonly List<EarthPlatform> live = new List<EarthPlatform>();
        /// <summary>
        /// Holds the generated rock sprite, built once by RockSprite and then shared by every
        /// platform and chunk.
        /// </summary>
        private static Sprite rock;

        private float width;
        private float height;
        /// <summary>
        /// Holds the Time.time value at spawn, which Update uses to measure age against lifetime.
        /// </summary>
        private float born;
        private float lifetime;
        /// <summary>
        /// Holds the spawn position, which is the centre of the shake, so the jitter never builds
        /// up from frame to frame.
        /// </summary>
        private Vector2 home;
        /// <summary>
        /// chunks and chunkVel are parallel lists, and index i of one belongs to index i of the
        /// other. Crumble fills both, and Update moves each chunk by its velocity.
        /// </summary>
        private readonly List<Transform> chunks = new List<Transform>();
        private readonly List<Vector2> chunkVel = new List<Vector2>();
        private BoxCollider2D box;
        private SpriteRenderer sr;
        /// <summary>
        /// Once this is set, Update runs the chunk animation instead of the rise and shake.
        /// </summary>
        private bool crumbling;

        /// <summary>
        /// The platform is centred on the given point and is sized in world units. It crumbles once
        /// the given number of seconds has passed, and it vanishes 1.2 seconds after that.
        /// </summary>
        public static void Spawn(Vector2 at, float width, float height, float seconds)
        {
            // Destroy is deferred to the end of the frame, so the old entry is taken out of the
            // list at once; another spawn in the same frame reaches the next oldest.
            if (live.Count >= MaxPlatforms && live[0] != null)
            {
                Destroy(live[0].gameObject);
                live.RemoveAt(0);
            }

            GameObject go = new GameObject("EarthPlatform");
            go.transform.position = at;
            go.layer = MapLayer();
            EarthPlatform platform = go.AddComponent<EarthPlatform>();
            platform.width = width;
            platform.height = height;
            platform.lifetime = seconds;
            platform.born = Time.time;
            platform.home = at;
            platform.box = go.AddComponent<BoxCollider2D>();
            platform.box.size = new Vector2(width, height);
            platform.sr = go.AddComponent<SpriteRenderer>();
            platform.sr.sprite = RockSprite();
            // Tiled draw mode repeats the small rock texture to fill width by height instead of
            // stretching it. The box collider uses the same size so the visible rock and the solid
            // area match.
            platform.sr.drawMode = SpriteDrawMode.Tiled;
            platform.sr.size = new Vector2(width, height);
            platform.sr.sortingOrder = 5;
            live.Add(platform);
        }

        /// <summary>
        /// Works on a copy of the list, then clears it. The OnDestroy calls that come later at the
        /// end of the frame find nothing left to remove.
        /// </summary>
        public static void ClearAll()
        {
            foreach (EarthPlatform p in live.ToArray())
            {
                if (p != null)
                {
                    Destroy(p.gameObject);
                }
            }
            live.Clear();
        }

        /// <summary>
        /// Returns the layer of the first solid collider in the current map: one that is not a
        /// trigger and is not on a Dynamic rigidbody. The platform then shares that static
        /// geometry's collision layer. If there is no map or no such collider, it returns layer 0.
        /// </summary>
        private static int MapLayer()
        {
            MapManager manager = MapManager.instance;
            Map map = manager != null && manager.currentMap != null ? manager.currentMap.Map : null;
            if (map != null)
            {
                foreach (Collider2D collider in map.GetComponentsInChildren<Collider2D>())
                {
                    if (!collider.isTrigger && (collider.attachedRigidbody == null
                        || collider.attachedRigidbody.bodyType != RigidbodyType2D.Dynamic))
                    {
                        return collider.gameObject.layer;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds a 32x16 point-filtered texture. Repeat wrap allows tiling, and the fixed seed 3
        /// gives the same pattern on every build. Rows 13 to 15, the top edge since texture rows
        /// count up from the bottom, get a lighter crust. Pixels where (x + 3y) % 11 == 0 become
        /// dark specks.
        /// </summary>
        private static Sprite RockSprite()
        {
            if (rock != null)
            {
                return rock;
            }
            Texture2D tex = new Texture2D(32, 16, TextureFormat.RGBA32, false) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Repeat };
            System.Random rng = new System.Random(3);
            for (int y = 0; y < 16; y++)
            {
                for (int x = 0; x < 32; x++)
                {
                    float n = (float)rng.NextDouble() * 0.12f;
                    Color c = y >= 13 ? new Color(0.55f + n, 0.42f + n, 0.28f + n)
                        : (x + y * 3) % 11 == 0 ? new Color(0.22f, 0.16f, 0.12f)
                        : new Color(0.38f + n, 0.28f + n, 0.2f + n);
                    tex.SetPixel(x, y, c);
                }
            }
            tex.Apply();
            // At 20 pixels per unit one tile covers 1.6 by 0.8 world units. The FullRect mesh type
            // is needed for the Tiled draw mode used by the renderers.
            rock = Sprite.Create(tex, new Rect(0, 0, 32, 16), new Vector2(0.5f, 0.5f), 20f, 0u, SpriteMeshType.FullRect, Vector4.zero);
            return rock;
        }

        private void Update()
        {
            // left goes negative after expiry, and the crumble phase uses it to time the fade and
            // the final destroy.
            float age = Time.time - born;
            float left = lifetime - age;
            if (!crumbling)
            {
                // Rise up over 0.15s
                float t = Mathf.Clamp01(age / 0.15f);
                // The Y scale rises from 0.1 to 1 over 0.15 seconds. For example, at age 0.075 it
                // is 0.55. The sprite pivot is its centre, so the platform grows both up and down.
                transform.localScale = new Vector3(1f, Mathf.Lerp(0.1f, 1f, t), 1f);
                if (left < 0.6f)
                {
                    // The jitter range grows as time runs out, from 0 at 0.6s left to 0.072 at 0s
                    // left.
                    float shake = (0.6f - left) * 0.12f;
                    // The platform shakes about the spot where it was raised.
                    sr.transform.localPosition = (Vector3)home + new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake), 0f);
                }
                // A lifetime of zero or less crumbles the platform on its first Update.
                if (left <= 0f)
                {
                    Crumble();
                }
            }
            else
            {
                for (int i = 0; i < chunks.Count; i++)
                {
                    // Each chunk falls under a fixed downward pull of 25 units/s² and spins in
                    // proportion to its horizontal speed.
                    chunkVel[i] += Vector2.down * 25f * Time.deltaTime;
                    chunks[i].position += (Vector3)(chunkVel[i] * Time.deltaTime);
                    chunks[i].Rotate(0f, 0f, chunkVel[i].x * 40f * Time.deltaTime);
                    SpriteRenderer r = chunks[i].GetComponent<SpriteRenderer>();
                    Color c = r.color;
                    // The alpha fades from 1 at expiry to 0 at 1.2 seconds past it. For example,
                    // at left = -0.6 it is 0.5.
                    c.a = Mathf.Clamp01(1f + left / 1.2f);
                    r.color = c;
                }
                // Destroying the platform also destroys its chunks, because Crumble parented them
                // to it.
                if (left < -1.2f)
                {
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Turns off the collider and the sprite so players fall through at once, then spreads n
        /// chunks evenly across the width.
        /// </summary>
        private void Crumble()
        {
            crumbling = true;
            box.enabled = false;
            sr.enabled = false;
            // The chunk count is about two per world unit, kept between 4 and 14. A width of 3
            // gives 6 chunks, a width of 1 gives 4, and a width of 10 gives 14.
            int n = Mathf.Clamp(Mathf.RoundToInt(width * 2f), 4, 14);
            for (int i = 0; i < n; i++)
            {
                GameObject c = new GameObject("Chunk");
                c.transform.position = transform.position
                    + new Vector3(Mathf.Lerp(-width / 2f, width / 2f, (i + 0.5f) / n), Random.Range(-height / 3f, height / 3f), 0f);
                // Passing true keeps the world position just set while the chunk is made a child
                // of the platform.
                c.transform.SetParent(transform, true);
                SpriteRenderer r = c.AddComponent<SpriteRenderer>();
                r.sprite = RockSprite();
                r.drawMode = SpriteDrawMode.Tiled;
                float size = (width / n) * Random.Range(0.7f, 1.1f);
                r.size = new Vector2(size, size * 0.8f);
                r.sortingOrder = 5;
                chunks.Add(c.transform);
                // The start velocity throws each chunk sideways by up to 2 and upward by 1 to 4
                // before the pull takes over.
                chunkVel.Add(new Vector2(Random.Range(-2f, 2f), Random.Range(1f, 4f)));
            }
        }

        private void OnDestroy()
        {
            // This keeps the cap count correct no matter how a platform is destroyed.
            live.Remove(this);
        }
    }
}
