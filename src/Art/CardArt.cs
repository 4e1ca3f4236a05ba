using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Art
{
    /// <summary>
    /// A card illustration is a set of UI Image primitives that play a short looping
    /// animation. Everything is authored in card-relative units: 1.0 == half the
    /// smaller side of the illustration's rect.
    /// </summary>
    internal static class CardArt
    {
        /// <summary>
        /// Keyed by animator type, so each illustration type has one template.
        /// </summary>
        private static readonly Dictionary<Type, GameObject> templates = new Dictionary<Type, GameObject>();

        /// <summary>
        /// A template GameObject is kept per animator type; every card instantiates it
        /// and Start() builds the illustration inside it.
        /// </summary>
        public static GameObject Template<T>() where T : CardArtAnimator
        {
            GameObject template;
            // Unity's overloaded == also treats a destroyed template as null, so a template lost
            // this way is rebuilt.
            if (!templates.TryGetValue(typeof(T), out template) || template == null)
            {
                template = new GameObject(typeof(T).Name, typeof(RectTransform));
                // The template has no Canvas parent, so its own Start returns early and it stays
                // empty. Only copies placed under a canvas build parts.
                UnityEngine.Object.DontDestroyOnLoad(template);
                template.AddComponent<T>();
                templates[typeof(T)] = template;
            }
            return template;
        }
    }

    /// <summary>Base component for an animated card illustration.</summary>
    internal abstract class CardArtAnimator : MonoBehaviour
    {
        private RectTransform root;
        private float extent = 100f;
        private bool built;
        /// <summary>
        /// Seconds of animation since Build, advanced by the capped step in Update.
        /// </summary>
        protected float T;

        protected abstract void Build();
        protected abstract void Animate(float dt);

        void Start()
        {
            if (GetComponentInParent<Canvas>() == null) return; // not a UI root: nothing to draw into
            root = (RectTransform)transform;
            // Stretch to fill the parent's rect, so the extent follows the card's illustration
            // area.
            root.anchorMin = Vector2.zero;
            root.anchorMax = Vector2.one;
            root.offsetMin = Vector2.zero;
            root.offsetMax = Vector2.zero;
            // Reset any scale inherited from the instantiated object, or the whole piece may mirror.
            transform.localScale = Vector3.one;
            UpdateExtent();
            Build();
            // Update does nothing until this is set, so Animate never runs if Start returned
            // early.
            built = true;
        }

        void Update()
        {
            if (!built) return;
            // Unscaled time keeps the loop running at timeScale 0. The cap means a 0.5 s stall
            // advances only 0.05 s.
            float dt = Mathf.Min(Time.unscaledDeltaTime, 0.05f);
            T += dt;
            // Refreshed every frame because the rect can change after layout.
            UpdateExtent();
            Animate(dt);
        }

        void UpdateExtent()
        {
            Rect r = root.rect;
            float half = Mathf.Min(r.width, r.height) * 0.5f;
            // A 300×420 rect gives an extent of 150. A rect not yet laid out falls back to 100.
            extent = half > 1f ? half : 100f;
        }

        /// <summary>A plain part with no sprite; the caller sets its colour.</summary>
        protected Image Img() { return Img(null, Color.white); }

        protected Image Img(Sprite sprite, Color color, Transform parent = null)
        {
            var go = new GameObject("Part", typeof(RectTransform), typeof(Image));
            var rt = (RectTransform)go.transform;
            // Passing false keeps the local pose as set, without compensating for the parent's
            // transform.
            rt.SetParent(parent != null ? parent : transform, false);
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = Vector2.one;
            var img = go.GetComponent<Image>();
            img.sprite = sprite;
            img.color = color;
            // Parts never take pointer events away from the card.
            img.raycastTarget = false;
            return img;
        }

        /// <summary>An empty group, posed as a whole with Move.</summary>
        protected RectTransform Group()
        {
            var go = new GameObject("Group", typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.SetParent(transform, false);
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = Vector2.zero;
            return rt;
        }

        /// <summary>Pose a primitive: x/y card-relative (+x right, +y up), size in the same units.</summary>
        protected void Place(Graphic g, float x, float y, float w, float h, float rotation = 0f)
        {
            Place(g.rectTransform, x, y, w, h, rotation);
        }

        protected void Place(RectTransform rt, float x, float y, float w, float h, float rotation = 0f)
        {
            // At extent 150, x = 0.5 lands 75 px right of the centre.
            rt.anchoredPosition = new Vector2(x * extent, y * extent);
            rt.sizeDelta = new Vector2(w * extent, h * extent);
            rt.localRotation = Quaternion.Euler(0f, 0f, rotation);
        }

        /// <summary>Pose a whole group (rotation turns around the group's origin).</summary>
        protected void Move(RectTransform group, float x, float y, float rotation = 0f, float scale = 1f)
        {
            group.anchoredPosition = new Vector2(x * extent, y * extent);
            group.localRotation = Quaternion.Euler(0f, 0f, rotation);
            group.localScale = Vector3.one * scale;
        }

        protected static void Tint(Graphic g, Color c, float alpha) { c.a = alpha; g.color = c; }

        /// <summary>0..1 phase of the repeating clip.</summary>
        protected float Cycle(float period, float offset = 0f)
        {
            // Period 2, T = 3 and offset 0.25 give phase 0.75.
            return Mathf.Repeat(T / period + offset, 1f);
        }

        /// <summary>0 before a, 1 after b, rising linearly in between.</summary>
        protected static float Span(float v, float a, float b)
        {
            // a must be less than b. Equal bounds divide by zero.
            return Mathf.Clamp01((v - a) / (b - a));
        }
    }
}
