/*
 * Shows a challenges on/off status in the top-right corner and handles the F6 toggle, but only
 * while a pre-game menu is open. Update checks the menu state every 0.2s, builds the overlay
 * canvas the first time it is needed, and hides it otherwise. Init must run first so the custom
 * lobby check can use the type looked up by name. If that lookup fails, the check is skipped.
 */
using System;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TordeMex.Challenges
{
    /// <summary>
    /// The lobby toggle and its on-screen status line in the top-right corner, shown only
    /// while no game is running.
    /// </summary>
    internal class LobbyToggle : MonoBehaviour
    {
        /// <summary>
        /// The hint strings in Update spell out F6, so they need the same edit if this key changes.
        /// </summary>
        private const KeyCode Hotkey = KeyCode.F6;

        // RWF's custom lobby, string-bound so it still works if RWF ever leaves
        private static Type rwfRoomHandler;

        /// <summary>
        /// The title uses this colour while challenges are on, and white while they are off.
        /// </summary>
        private static readonly Color Gold = new Color(1f, 0.82f, 0.25f);

        private GameObject canvasObject;
        private TextMeshProUGUI title;
        private TextMeshProUGUI hint;
        private bool fontApplied;
        private bool visible;
        private float nextCheck;

        public static void Init()
        {
            rwfRoomHandler = AccessTools.TypeByName("RWF.PrivateRoomHandler");
        }

        private void Update()
        {
            if (Time.unscaledTime >= nextCheck)
            {
                // Throttled because InPreGameMenu searches the scene with GameObject.Find and
                // FindObjectOfType.
                nextCheck = Time.unscaledTime + 0.2f;
                visible = InPreGameMenu();
            }

            // The key is ignored unless the menu is showing and ChallengeState allows a change.
            if (visible && Input.GetKeyDown(Hotkey) && ChallengeState.CanChange)
            {
                ChallengeState.Toggle();
                EpicGamerPlugin.Log("Challenges " + (ChallengeState.Enabled ? "ON" : "OFF"));
            }

            if (!visible)
            {
                // The canvas is hidden rather than destroyed, so it can be shown again without
                // rebuilding.
                if (canvasObject != null && canvasObject.activeSelf)
                {
                    canvasObject.SetActive(false);
                }
                return;
            }

            EnsureCanvas();
            if (!canvasObject.activeSelf)
            {
                canvasObject.SetActive(true);
            }

            title.text = "CHALLENGES: " + (ChallengeState.Enabled ? "ON" : "OFF");
            title.color = ChallengeState.Enabled ? Gold : Color.white;
            hint.text = ChallengeState.CanChange ? "PRESS F6 TO TOGGLE" : "THE HOST PRESSES F6 TO TOGGLE";
        }

        /// <summary>
        /// True in the custom lobby, the gamemode menu or the open character selection, and
        /// never while a game is in progress.
        /// </summary>
        private static bool InPreGameMenu()
        {
            if (GameManager.instance != null && GameManager.instance.isPlaying)
            {
                return false;
            }

            // Reads the type's static "instance" field, then its IsOpen property. The "is object"
            // pattern is false for null, so IsOpen is never read on a missing instance.
            bool inCustomLobby = rwfRoomHandler != null
                                 && Traverse.Create(rwfRoomHandler).Field("instance").GetValue() is object roomHandler
                                 && Traverse.Create(roomHandler).Property("IsOpen").GetValue<bool>();
            if (inCustomLobby)
            {
                return true;
            }

            if (GameObject.Find("GamemodeMenu") != null)
            {
                return true;
            }

            // the main menu counts only while the character selection is active
            bool inMainMenu = MainMenuHandler.instance != null && MainMenuHandler.instance.isOpen;
            var selection = UnityEngine.Object.FindObjectOfType<CharacterSelectionMenu>();
            return inMainMenu && selection != null && selection.isActiveAndEnabled;
        }

        /// <summary>
        /// Builds the indicator canvas once, then borrows the font of a text that is already on
        /// screen.
        /// </summary>
        private void EnsureCanvas()
        {
            if (canvasObject == null)
            {
                canvasObject = new GameObject("ChallengesIndicator");
                // Kept across scene loads, which is why OnDestroy has to remove it explicitly.
                DontDestroyOnLoad(canvasObject);

                var canvas = canvasObject.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                // A high sorting order draws this overlay above canvases with lower orders.
                canvas.sortingOrder = 4000;

                var scaler = canvasObject.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920f, 1080f);
                // Scales against 1080p while matching height, so the 30 and 70 unit offsets grow
                // with screen height.
                scaler.matchWidthOrHeight = 1f;

                title = Text("Title", 32f, -30f);
                hint = Text("Hint", 18f, -70f);
            }

            if (fontApplied)
            {
                return;
            }

            // Runs on every visible frame until some other on-screen text with a font is found.
            // After that, fontApplied stops the search.
            foreach (var existing in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
            {
                if (existing == title || existing == hint) continue;
                if (existing.font == null) continue;

                title.font = hint.font = existing.font;
                title.fontSharedMaterial = hint.fontSharedMaterial = existing.fontSharedMaterial;
                fontApplied = true;
                return;
            }
        }

        private TextMeshProUGUI Text(string name, float size, float y)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(canvasObject.transform, false);

            var rt = (RectTransform)go.transform;

            // Anchored to the top-right corner with a top-right pivot, so y moves the text down
            // from the top and x sits 30 units in from the right edge.
            rt.anchorMin = rt.anchorMax = new Vector2(1f, 1f);
            rt.pivot = new Vector2(1f, 1f);
            rt.anchoredPosition = new Vector2(-30f, y);
            // Box height is 1.4 times the font size. For example, size 32 gives a height of 44.8.
            rt.sizeDelta = new Vector2(700f, size * 1.4f);

            var text = go.AddComponent<TextMeshProUGUI>();
            if (TMP_Settings.defaultFontAsset != null)
            {
                text.font = TMP_Settings.defaultFontAsset;
            }
            text.fontSize = size;
            text.alignment = TextAlignmentOptions.TopRight;
            text.enableWordWrapping = false;
            // Turning off raycast targets keeps the overlay from catching clicks meant for the
            // menu below it.
            text.raycastTarget = false;
            return text;
        }

        private void OnDestroy()
        {
            if (canvasObject != null) Destroy(canvasObject);
        }
    }
}
