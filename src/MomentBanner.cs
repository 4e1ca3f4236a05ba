/*
 * Shows short title callouts one at a time over the screen from a static queue. Update retires the
 * current entry after ShowSeconds of unscaled time and pulls the next. OnGUI draws it with a
 * pop-in scale, a drop shadow and a fade-out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TordeMex
{
    // A big comic callout drawn over the game with OnGUI. Callouts are queued and shown
    // one at a time.
    internal class MomentBanner : MonoBehaviour
    {
        private const float ShowSeconds = 1.8f;
        /// <summary>
        /// Counts only waiting entries, so with one on screen up to five callouts are pending.
        /// </summary>
        private const int MaxQueued = 4; // overlapping procs shouldn't stack into an unreadable mess

        private struct Entry
        {
            public string Title;
            public string Sub;
            public Color Color;
        }

        private static readonly Queue<Entry> queue = new Queue<Entry>();
        private static Entry? current;
        private static float shownAt;

        // `who` is the player the moment is about, shown as "PLAYER n" under the title
        public static void Show(string title, Player who, Color color)
        {
            if (queue.Count >= MaxQueued) return;
            // IDs are shown 1-based, so ID 0 reads "PLAYER 1"; a null player leaves the subtitle
            // empty and OnGUI skips it.
            string sub = who == null ? "" : "PLAYER " + (who.playerID + 1);
            queue.Enqueue(new Entry { Title = title, Sub = sub, Color = color });
            EpicGamerPlugin.Log($"Moment: {title} {sub}");
        }

        public static void Clear()
        {
            queue.Clear();
            current = null;
        }

        private void Update()
        {
            // Unscaled time keeps callouts advancing while the game's time scale is slowed or
            // stopped.
            if (current != null && Time.unscaledTime - shownAt > ShowSeconds)
                current = null;
            if (current == null && queue.Count > 0)
            {
                current = queue.Dequeue();
                shownAt = Time.unscaledTime;
            }
        }

        private GUIStyle titleStyle;
        private GUIStyle subStyle;

        private void OnGUI()
        {
            if (current == null) return;
            EnsureStyles();

            var e = current.Value;
            float age = Time.unscaledTime - shownAt;
            // Scale grows from 0.4 to 1.15 over the first 0.15 s, settles to 1 by 0.25 s, then
            // holds.
            float pop = age < 0.15f ? Mathf.Lerp(0.4f, 1.15f, age / 0.15f)
                      : age < 0.25f ? Mathf.Lerp(1.15f, 1f, (age - 0.15f) / 0.1f)
                      : 1f;
            // Alpha falls over the last 0.3 s: at age 1.65 it is (1.8 − 1.65) / 0.3 = 0.5.
            float fade = age > ShowSeconds - 0.3f ? Mathf.Clamp01((ShowSeconds - age) / 0.3f) : 1f;

            // A 1080-pixel screen gives title 90 and subtitle 30; below 384 pixels the 32 floor
            // applies.
            int size = Mathf.Max(32, Screen.height / 12);
            titleStyle.fontSize = Mathf.RoundToInt(size * pop);
            subStyle.fontSize = Mathf.Max(16, size / 3);

            float barY = Screen.height * 0.12f;
            Rect titleRect = new Rect(0, barY, Screen.width, size * 1.6f);

            // drop shadow, colored title on top
            var shadow = new Color(0f, 0f, 0f, 0.8f * fade);
            titleStyle.normal.textColor = shadow;
            // Drawn 4 pixels down and right first, so the coloured title lands on top.
            GUI.Label(new Rect(titleRect.x + 4, titleRect.y + 4, titleRect.width, titleRect.height), e.Title, titleStyle);

            titleStyle.normal.textColor = new Color(e.Color.r, e.Color.g, e.Color.b, fade);
            GUI.Label(titleRect, e.Title, titleStyle);

            if (!string.IsNullOrEmpty(e.Sub))
            {
                subStyle.normal.textColor = new Color(1f, 1f, 1f, fade);
                GUI.Label(new Rect(0, barY + size * 1.5f, Screen.width, size * 0.6f), e.Sub, subStyle);
            }
        }

        private void EnsureStyles()
        {
            // Built here because GUI.skin can only be read during GUI calls.
            if (titleStyle != null) return;
            titleStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontStyle = FontStyle.Bold
            };
            subStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontStyle = FontStyle.Bold
            };
        }
    }
}
