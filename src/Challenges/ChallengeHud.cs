/*
 * Draws the challenge overlay with Unity's immediate-mode GUI. Other code reports events through
 * Progressed and NewChallenge, which queue toasts in a static list shared by every instance. OnGUI
 * then does one of two things: when PickPhase is set it lists each local player's unlocked
 * challenges, and otherwise it draws the queued toasts and removes expired ones. Clear empties the
 * queue and resets PickPhase. Nothing is drawn unless ChallengeState.ActiveThisGame is true, and
 * every size is laid out for a 1080-pixel-high screen, then multiplied by a scale factor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TordeMex.Challenges
{
    /// <summary>Challenge HUD. During play a toast slides in on the right when a challenge unlocks or
    /// progresses. While you're picking a card it shows your whole list instead (PickPhase).</summary>
    internal class ChallengeHud : MonoBehaviour
    {
        private static readonly Color Gold = new Color(1f, 0.82f, 0.25f);
        private static readonly Color Panel = new Color(0.05f, 0.03f, 0.1f, 0.8f);
        private static readonly Color BarBack = new Color(1, 1, 1, 0.12f);
        private static readonly Color BarFill = new Color(0.75f, 0.45f, 1f);

        /// <summary>
        /// Toasts start this far down the screen: 0.2 of a 1080-pixel screen is 216 pixels.
        /// </summary>
        private const float ToastTopFraction = 0.20f;

        private class Toast
        {
            public int PlayerId;

            public ChallengeId Id;

            public int Progress;

            /// <summary>true: newly unlocked challenge. false: plain progress update.</summary>
            public bool Unlock;

            public float ShownAt;
        }

        /// <summary>
        /// Kept newest first and capped at MaxToasts; it is static, so events pushed from any code
        /// reach whichever instance is drawing.
        /// </summary>
        private static readonly List<Toast> toasts = new List<Toast>();

        /// <summary>
        /// Lifetime of a toast in unscaled seconds; the last 0.4 of them are spent fading out.
        /// </summary>
        private const float ToastSeconds = 2.5f;

        private const int MaxToasts = 3;

        /// <summary>Every challenge this player has unlocked, with its progress. Replaces the toasts.</summary>
        public static bool PickPhase;

        public static void Progressed(Player player, ChallengeId id, int progress)
            => Push(player, id, progress, false);

        public static void NewChallenge(Player player, ChallengeId id)
            => Push(player, id, 0, true);

        private static void Push(Player player, ChallengeId id, int progress, bool unlock)
        {
            // There is one toast per player and challenge: a repeat event updates the existing
            // toast and restarts its timer instead of stacking a second one.
            var toast = toasts.FirstOrDefault(x => x.PlayerId == player.playerID && x.Id == id);

            if (toast == null)
            {
                toast = new Toast { PlayerId = player.playerID, Id = id };
                toasts.Add(toast);
            }

            toast.Progress = progress;
            // A progress update that arrives after an unlock turns that toast into a progress
            // toast, and the other way round.
            toast.Unlock = unlock;
            // Unscaled time lets toasts keep timing out even while the game's time scale is zero.
            toast.ShownAt = Time.unscaledTime;

            // Sorting newest first means trimming from the end drops the oldest; when a fourth
            // toast arrives, the one shown earliest is removed.
            toasts.Sort((a, b) => b.ShownAt.CompareTo(a.ShownAt));

            while (toasts.Count > MaxToasts)
            {
                toasts.RemoveAt(toasts.Count - 1);
            }
        }

        public static void Clear()
        {
            toasts.Clear();
            PickPhase = false;
        }

        private GUIStyle left;

        private GUIStyle right;

        private GUIStyle small;

        private void OnGUI()
        {
            if (!ChallengeState.ActiveThisGame)
            {
                return;
            }

            EnsureStyles();

            // Scale factor against a 1080-pixel-high layout; at 720 pixels s is about 0.667, so a
            // 250-wide panel becomes about 167 pixels.
            var s = Screen.height / 1080f;

            if (PickPhase)
            {
                DrawList(s);
                return;
            }

            DrawToasts(s);
        }

        /// <summary>Every active challenge with its progress. Top-right, one panel per local player.</summary>
        private void DrawList(float s)
        {
            // Only local trackers are drawn; when there is more than one, each panel's title is
            // prefixed with the player number.
            var trackers = ChallengeTracker.Local.ToList();

            if (trackers.Count == 0)
            {
                return;
            }

            var width = 250 * s;
            var row = 25 * s;
            var pad = 10 * s;
            var head = 26 * s;
            var gap = 10 * s;

            // Panels are placed from right to left. This local hides the right-aligned style field
            // of the same name, which is why that style is reached through this.right below. At
            // 1920 by 1080 the first panel starts at 1920 - 16 - 250 = 1654, and the next at 1654
            // - 10 - 250 = 1394.
            var right = Screen.width - 16 * s;

            foreach (var tracker in trackers)
            {
                // A challenge gets a row only if it is active this game and this player has
                // unlocked it; the panel grows by one row height per entry.
                var rows = ChallengeList.All
                    .Where(d => ChallengeState.IsActive(d.Id) && tracker.Unlocked(d.Id))
                    .ToList();

                var height = pad * 2 + head + rows.Count * row;
                right -= width;
                var panel = new Rect(right, 16 * s, width, height);

                Fill(panel, Panel);

                var title = trackers.Count > 1
                    ? "P" + (tracker.Player.playerID + 1) + " CHALLENGES" : "CHALLENGES";
                Label(new Rect(panel.x + pad, panel.y + pad, width, head), title, left, s, 16, Gold);

                var y = panel.y + pad + head;

                foreach (var def in rows)
                {
                    var done = tracker.Done(def.Id);
                    var p = tracker.Progress(def.Id);
                    var col = done ? Gold : Color.white;

                    Label(new Rect(panel.x + pad, y, width, 18 * s), def.Name, left, s, 13, col);
                    // Uses the same rect as the name, but right-aligned and inset by pad, so the
                    // count sits at the panel's right edge.
                    Label(new Rect(panel.x, y, width - pad, 18 * s), done ? "DONE" : p + "/" + def.Target, this.right, s, 13, col);
                    // A completed challenge shows a full gold bar whatever its progress value.
                    Bar(new Rect(panel.x + pad, y + 18 * s, width - pad * 2, 3 * s),
                        done ? 1f : (float)p / def.Target, done ? Gold : BarFill);

                    y += row;
                }

                right -= gap;
            }
        }

        private void DrawToasts(float s)
        {
            var width = 280 * s;
            var height = 54 * s;
            var gap = 8 * s;
            var x = Screen.width - width - 20 * s;
            var y = Screen.height * ToastTopFraction;

            // Expired toasts are removed during drawing, so the list only shrinks while OnGUI
            // runs.
            toasts.RemoveAll(t => Time.unscaledTime - t.ShownAt > ToastSeconds);

            foreach (var toast in toasts)
            {
                var def = ChallengeList.Get(toast.Id);
                var age = Time.unscaledTime - toast.ShownAt;

                // Alpha fades linearly over the last 0.4 seconds: at age 2.3, fade is (2.5 - 2.3)
                // / 0.4 = 0.5.
                var fade = age > ToastSeconds - 0.4f ? (ToastSeconds - age) / 0.4f : 1f;
                // The toast slides in from 60 scaled pixels to the right over 0.15 seconds; at age
                // 0.075 it sits 30 pixels right of its resting x.
                var slide = Mathf.Clamp01(age / 0.15f);

                var panel = new Rect(x + (1f - slide) * 60 * s, y, width, height);
                Fill(panel, new Color(Panel.r, Panel.g, Panel.b, Panel.a * fade));
                Fill(new Rect(panel.x, panel.y, 4 * s, height), new Color(Gold.r, Gold.g, Gold.b, fade));

                Label(new Rect(panel.x + 14 * s, panel.y + 6 * s, width, 22 * s), def.Name, left, s, 18, new Color(1, 1, 1, fade));

                if (toast.Unlock)
                {
                    Label(new Rect(panel.x, panel.y + 6 * s, width - 12 * s, 22 * s), "NEW!", right, s, 18, new Color(Gold.r, Gold.g, Gold.b, fade));
                    Label(new Rect(panel.x + 14 * s, panel.y + 30 * s, width - 20 * s, 20 * s), "Challenge unlocked: " + def.Goal.ToLower(), small, s, 13, new Color(1, 1, 1, 0.8f * fade));
                }
                else
                {
                    Label(new Rect(panel.x, panel.y + 6 * s, width - 12 * s, 22 * s), toast.Progress + " / " + def.Target, right, s, 18, new Color(Gold.r, Gold.g, Gold.b, fade));
                    // The bar turns gold once progress reaches the target; Bar clamps the fill, so
                    // progress past the target still shows a full bar.
                    Bar(new Rect(panel.x + 14 * s, panel.y + 36 * s, width - 28 * s, 7 * s), (float)toast.Progress / def.Target, toast.Progress >= def.Target ? Gold : BarFill, fade);
                }

                y += height + gap;
            }
        }

        /// <summary>
        /// GUI.color tints the white texture, and the previous colour is restored so later GUI
        /// calls aren't tinted.
        /// </summary>
        private static void Fill(Rect r, Color c)
        {
            var prev = GUI.color;
            GUI.color = c;
            GUI.DrawTexture(r, Texture2D.whiteTexture);
            GUI.color = prev;
        }

        private static void Bar(Rect r, float fill, Color c, float alpha = 1f)
        {
            Fill(r, new Color(BarBack.r, BarBack.g, BarBack.b, BarBack.a * alpha));
            Fill(new Rect(r.x, r.y, r.width * Mathf.Clamp01(fill), r.height),
                new Color(c.r, c.g, c.b, alpha));
        }

        private static void Label(Rect r, string text, GUIStyle style, float s, int size, Color c)
        {
            // The shared style is changed on every call, so size and colour are set right before
            // each draw. Font size never drops below 9: 13 at s 0.667 gives 8.67, which is raised
            // to 9.
            style.fontSize = Mathf.Max(9, Mathf.RoundToInt(size * s));
            style.normal.textColor = c;
            GUI.Label(r, text, style);
        }

        /// <summary>
        /// Styles are built on the first OnGUI call, since GUI.skin is only usable inside OnGUI;
        /// left being set stands for all three having been built.
        /// </summary>
        private void EnsureStyles()
        {
            if (left != null)
            {
                return;
            }

            left = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft };
            right = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleRight };
            small = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleLeft };
        }
    }
}
