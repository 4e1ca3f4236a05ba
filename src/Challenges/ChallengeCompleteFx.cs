/*
 * Plays a full-screen celebration for each completed challenge, one at a time. Play adds the
 * player, challenge and card to a static queue. On first use it also creates a single persistent
 * overlay object, and BuildCanvas sets up that object's canvas and font. The overlay's Update
 * starts the Run coroutine for the next item only while nothing is playing, so calls made during
 * an animation wait their turn. Run builds a throwaway group of images and labels and animates
 * them each frame for three unscaled seconds through Size and TextPop, then destroys the group and
 * clears the playing flag.
 */
using System.Collections;
using System.Collections.Generic;
using TordeMex.Art;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Challenges
{
    // The big triumphant "challenge complete" burst: confetti, a golden ring,
    // a star, popping gold text. Click-free.
    internal class ChallengeCompleteFx : MonoBehaviour
    {
        /// <summary>
        /// Length of one celebration in unscaled seconds; the final fade and the shard fade are
        /// both timed back from it.
        /// </summary>
        private const float Seconds = 3f;
        /// <summary>
        /// Static so that completions arriving before or during an animation are kept in order and
        /// shown one after another.
        /// </summary>
        private static readonly Queue<(Player player, ChallengeDef def, CardInfo card)> queue =
            new Queue<(Player, ChallengeDef, CardInfo)>();
        private static ChallengeCompleteFx instance;
        private RectTransform root;
        private Font font;
        private bool playing;
        private static readonly Color Gold = new Color(1f, 0.82f, 0.25f);
        /// <summary>
        /// Shards take these colors in turn by index, so with 36 shards and 5 colors the first
        /// color is used 8 times and each other color 7 times.
        /// </summary>
        private static readonly Color[] Confetti = { Gold, new Color(0.75f, 0.45f, 1f),
            Color.white, new Color(1f, 0.45f, 0.8f), new Color(0.4f, 0.9f, 1f) };

        public static void Play(Player player, ChallengeDef def, CardInfo card)
        {
            if (instance == null)
            {
                var go = new GameObject("ChallengeCompleteFx");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ChallengeCompleteFx>();
                // This must run before Run, because every part is parented under root and Txt
                // reads the font field.
                instance.BuildCanvas();
            }
            queue.Enqueue((player, def, card));
        }

        private void BuildCanvas()
        {
            var canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 5000;
            var scaler = gameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            // Matching height fully scales the layout by screen height against the 1080 reference,
            // so the vertical offsets used in Run keep their spacing at any aspect ratio.
            scaler.matchWidthOrHeight = 1f;
            root = (RectTransform)transform;
            font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        }

        private void Update()
        {
            // One item is dequeued per idle frame; the next one starts on a frame after Run clears
            // playing.
            if (!playing && queue.Count > 0) StartCoroutine(Run(queue.Dequeue()));
        }

        private IEnumerator Run((Player player, ChallengeDef def, CardInfo card) item)
        {
            playing = true;
            // Celebration group (screen-space, above the HUD).
            var celebration = new GameObject("Celebration", typeof(RectTransform));
            var group = (RectTransform)celebration.transform;
            group.SetParent(root, false);
            group.anchoredPosition = new Vector2(0, 170);

            var confetti = new List<Image>();
            // A null sprite makes the Image draw a plain tinted rectangle, which is used for the
            // thin rays; they are created first so they render behind everything added after them.
            for (int i = 0; i < 10; i++) confetti.Add(Img(group, null, Gold)); // rays
            var flash = Img(group, ArtSprites.Ring, Gold);
            var halo = Img(group, ArtSprites.SoftCircle, Gold);
            var star = Img(group, ArtSprites.SolidCircle, new Color(0.18f, 0.08f, 0.3f));
            var starRay1 = Img(group, ArtSprites.Ring, Gold);
            var starRay2 = Img(group, ArtSprites.Shard, Gold);
            var starRay3 = Img(group, ArtSprites.Shard, Gold);

            const int pieces = 36;
            var shards = new List<(Image img, Vector2 pos, Vector2 vel, float spin)>();
            for (int i = 0; i < pieces; i++)
            {
                float a = Random.Range(0f, Mathf.PI * 2f);
                float s = Random.Range(350f, 900f);
                var img = Img(group, ArtSprites.Shard, Confetti[i % Confetti.Length]);
                // Each shard starts at the group origin moving in a random direction at 350 to 900
                // units, plus 250 upward, so the spray leans up before gravity pulls it down.
                shards.Add((img, Vector2.zero,
                    new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * s + Vector2.up * 250f,
                    Random.Range(-720f, 720f)));
            }

            var title = Txt(group, "CHALLENGE COMPLETE", 34, Gold);
            var name = Txt(group, item.def.Name.ToUpper(), 76, Color.white);
            // For playerID 0 this reads PLAYER 1 EARNED:  CARD NAME   (reward); with no player the
            // prefix is just EARNED, and with no card the challenge name stands in for the card
            // name.
            var who = Txt(group, (item.player != null ? "PLAYER " + (item.player.playerID + 1) + " EARNED" : "EARNED") + ":  " +
                (item.card != null ? item.card.cardName.ToUpper() : item.def.Name.ToUpper()) + "   (" + item.def.Reward + ")",
                30, new Color(1, 1, 1, 0.9f));

            float t = 0f;
            while (t < Seconds)
            {
                // Unscaled time keeps the animation at normal speed even when the game's time
                // scale is slowed or zero.
                t += Time.unscaledDeltaTime;
                // Fade stays 1 until the last 0.4 seconds and then falls linearly, for example to
                // 0.5 at t = 2.8 and to 0 at t = 3.
                float fade = t > Seconds - 0.4f ? (Seconds - t) / 0.4f : 1f;
                // Overshooting pop: scale falls from 2.4 to 0.85 over 0.18 seconds, rises to 1.05
                // by 0.30 seconds, then wobbles around 1 by 3 percent.
                float pop = t < 0.18f ? Mathf.Lerp(2.4f, 0.85f, t / 0.18f)
                    : t < 0.30f ? Mathf.Lerp(0.85f, 1.05f, (t - 0.18f) / 0.12f)
                    : 1f + 0.03f * Mathf.Sin(t * 6f);
                float starSize = 150f * pop;
                Size(star, 0, 0, starSize, starSize, 0, 1f * fade);
                Size(starRay1, 0, 0, starSize * 1.12f, starSize * 1.12f, 0, fade);
                Size(starRay2, 0, 0, starSize * 0.42f, starSize * 0.7f, 0, fade);
                Size(starRay3, 0, 0, starSize * 0.42f, starSize * 0.7f, 90f, fade);
                Size(halo, 0, 0, 420f * pop, 420f * pop, 0, 0.55f * fade);

                // Confetti rays burst outward, then hold.
                float reach = Mathf.Lerp(0f, 520f, Mathf.Clamp01(t / 0.35f));
                for (int i = 0; i < confetti.Count; i++)
                {
                    // Ten rays spaced 36 degrees apart cover the whole circle, and the fan turns
                    // 40 degrees per second.
                    float ang = i * 36f + t * 40f;
                    float rad = ang * Mathf.Deg2Rad;
                    // Each ray's center sits at half its length along its angle, so one end stays
                    // at the origin while the ray grows to 520 units in 0.35 seconds.
                    Size(confetti[i], Mathf.Cos(rad) * reach * 0.5f, Mathf.Sin(rad) * reach * 0.5f,
                         reach, i % 2 == 0 ? 14f : 6f, ang, 0.35f * fade);
                }
                // Expanding gold flash ring.
                float fl = Mathf.Clamp01(t / 0.6f);
                // The ring grows from 150 to 1050 units over 0.6 seconds while its alpha drops
                // from 0.9 to zero; after that it stays invisible.
                Size(flash, 0, 0, 150f + fl * 900f, 150f + fl * 900f, 0, (1f - fl) * 0.9f);

                for (int i = 0; i < shards.Count; i++)
                {
                    var s = shards[i];
                    // Drag removes 1.6 of the velocity per second and gravity adds 700 units per
                    // second downward; the tuple is copied, changed and written back because list
                    // elements are values.
                    s.vel = s.vel * (1f - 1.6f * Time.unscaledDeltaTime) + Vector2.down * 700f * Time.unscaledDeltaTime;
                    s.pos += s.vel * Time.unscaledDeltaTime;
                    shards[i] = s;
                    // Shard alpha stays full until t = 1.6 and falls linearly to zero by t = 2.6.
                    Size(s.img, s.pos.x, s.pos.y, 14f, 24f, t * s.spin, Mathf.Clamp01(Seconds - 0.4f - t) * fade);
                }

                // The labels use staggered starts of 0.1, 0.2 and 0.35 seconds, so they pop in one
                // after another.
                TextPop(title, 0, -130, t - 0.1f, fade);
                TextPop(name, 0, -195, t - 0.2f, fade);
                TextPop(who, 0, -262, t - 0.35f, fade);

                yield return null;
            }
            // Destroying the group removes every part made for this item; clearing playing
            // afterwards lets Update start the next queued item.
            Destroy(celebration);
            playing = false;
        }

        // A pop-in for a label: scale down from 1.6, fade.
        private static void TextPop(Text text, float x, float y, float t, float fade)
        {
            // Before the label's turn t is negative, so p = 0 and the label is fully transparent;
            // p reaches 1 after 0.2 seconds.
            float p = Mathf.Clamp01(t / 0.2f);
            float scale = p < 1f ? Mathf.Lerp(1.6f, 1f, p) : 1f;
            text.rectTransform.anchoredPosition = new Vector2(x, y);
            text.rectTransform.localScale = Vector3.one * scale;
            var c = text.color;
            c.a = p * fade;
            text.color = c;
        }

        /// <summary>
        /// Sets one part's position relative to the group origin, its size, its rotation and its
        /// alpha, and keeps its RGB tint.
        /// </summary>
        private static void Size(Image img, float x, float y, float w, float h, float rot, float alpha)
        {
            var rt = img.rectTransform;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            rt.localRotation = Quaternion.Euler(0, 0, rot);
            var c = img.color;
            c.a = alpha;
            img.color = c;
        }

        private static Image Img(Transform parent, Sprite sprite, Color color)
        {
            var go = new GameObject("Part", typeof(RectTransform), typeof(Image));
            go.transform.SetParent(parent, false);
            var img = go.GetComponent<Image>();
            img.sprite = sprite;
            img.color = color;
            // Parts and labels ignore raycasts, so the overlay never takes clicks away from the
            // game.
            img.raycastTarget = false;
            return img;
        }

        /// <summary>
        /// This is an instance method because it reads the font loaded by BuildCanvas.
        /// </summary>
        private Text Txt(Transform parent, string s, int size, Color color)
        {
            var go = new GameObject("Text", typeof(RectTransform), typeof(Text));
            go.transform.SetParent(parent, false);
            var text = go.GetComponent<Text>();
            text.font = font;
            text.text = s;
            text.fontSize = size;
            text.fontStyle = FontStyle.Bold;
            text.alignment = TextAnchor.MiddleCenter;
            text.horizontalOverflow = HorizontalWrapMode.Overflow;
            text.verticalOverflow = VerticalWrapMode.Overflow;
            text.color = color;
            text.raycastTarget = false;
            // With a wide box and overflow turned on, long names run past the box instead of
            // wrapping or being clipped.
            text.rectTransform.sizeDelta = new Vector2(1600, size * 1.5f);
            var outline = go.AddComponent<Outline>();
            outline.effectColor = new Color(0, 0, 0, 0.85f);
            outline.effectDistance = new Vector2(3, -3);
            return text;
        }
    }
}
