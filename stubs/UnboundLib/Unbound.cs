// Stand-in for the UnboundLib modding library (UnboundLib, .Networking, .GameModes,
// .Utils.UI): credits, menus and handshakes kept by name, game-mode hooks run by the match, RPCs
// called on this machine (one machine: everyone is here) and the menu's text and toggle objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnboundLib.Networking;
using UnityEngine;
using UnityEngine.Events;

namespace UnboundLib
{
    public class Unbound : BepInEx.BaseUnityPlugin
    {
        /// <summary>Each mod's credit lines, by mod name.</summary>
        public static readonly Dictionary<string, string[]> Credits = new Dictionary<string, string[]>();
        private static readonly Dictionary<string, Action<GameObject>> menus = new Dictionary<string, Action<GameObject>>();
        private static readonly List<Action> handshakes = new List<Action>();

        public static void RegisterCredits(string modName, string[] credits = null, string[] linkTexts = null, string[] linkURLs = null)
        {
            Credits[modName] = credits ?? new string[0];
        }

        public static void RegisterMenu(string name, UnityAction buttonAction, Action<GameObject> guiAction,
            GameObject parent = null, bool showInPauseMenu = false)
        {
            menus[name] = menu =>
            {
                buttonAction?.Invoke();
                guiAction?.Invoke(menu);
            };
        }

        public static void RegisterHandshake(string modId, Action callback) => handshakes.Add(callback);

        /// <summary>The names of the registered mod menus.</summary>
        public static IEnumerable<string> MenuNames => menus.Keys;

        /// <summary>Opens a mod's menu: a fresh object that the mod fills with its texts and toggles.</summary>
        public static GameObject OpenMenu(string name)
        {
            var menu = new GameObject(name + " Menu");
            menus[name](menu);
            return menu;
        }

        /// <summary>What the library does when a room is joined: every mod's handshake runs.</summary>
        public static void RunHandshakes()
        {
            foreach (Action a in handshakes) a();
        }
    }

    public static class NetworkingManager
    {
        /// <summary>Calls the [UnboundRPC] method on every machine; on one machine, here.</summary>
        public static void RPC(Type targetType, string methodName, params object[] data) => Find(targetType, methodName).Invoke(null, data);

        /// <summary>The last data sent to the other machines, by "Type.Method".</summary>
        internal static readonly Dictionary<string, object[]> Sent = new Dictionary<string, object[]>();

        /// <summary>Calls the [UnboundRPC] method on the other machines; there are none here, which
        /// the log says once for each method.</summary>
        public static void RPC_Others(Type targetType, string methodName, params object[] data)
        {
            Find(targetType, methodName);
            string key = targetType.Name + "." + methodName;
            if (!Sent.ContainsKey(key))
                Console.WriteLine($"[Info   :UnboundLib] RPC_Others {key}: no other machine in the room");
            Sent[key] = data;
        }

        private static MethodInfo Find(Type targetType, string methodName) =>
            targetType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetCustomAttribute<UnboundRPC>() != null)
            ?? throw new MissingMethodException(targetType.Name, methodName);
    }
}

namespace UnboundLib.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnboundRPC : Attribute
    {
    }
}

namespace UnboundLib.GameModes
{
    public interface IGameModeHandler
    {
    }

    public static class GameModeHooks
    {
        public const string HookGameStart = "GameStart";
        public const string HookPointStart = "PointStart";
        public const string HookPointEnd = "PointEnd";
        public const string HookPickStart = "PickStart";
        public const string HookPickEnd = "PickEnd";
    }

    public static class GameModeManager
    {
        private static readonly Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>> hooks =
            new Dictionary<string, List<Func<IGameModeHandler, IEnumerator>>>();

        public static void AddHook(string key, Func<IGameModeHandler, IEnumerator> action)
        {
            if (!hooks.TryGetValue(key, out var list)) hooks[key] = list = new List<Func<IGameModeHandler, IEnumerator>>();
            list.Add(action);
        }

        /// <summary>How many hooks are registered under a key.</summary>
        public static int HookCount(string key) => hooks.TryGetValue(key, out var list) ? list.Count : 0;

        /// <summary>Runs every hook of a key to its end, as the game mode does at that moment.</summary>
        public static void RunHooks(string key, IGameModeHandler handler = null)
        {
            if (!hooks.TryGetValue(key, out var list)) return;
            foreach (var hook in list.ToArray())
            {
                IEnumerator run = hook(handler);
                while (run.MoveNext())
                {
                }
            }
        }
    }
}

namespace UnboundLib.Utils.UI
{
    public class MenuHandler
    {
        public static GameObject CreateText(string text, GameObject parent, out TextMeshProUGUI uGUI, int fontSize = 60,
            bool forceUpper = true, Color? color = null, TMP_FontAsset font = null, Material fontMaterial = null,
            TextAlignmentOptions? alignmentOptions = null)
        {
            var go = new GameObject("Text", typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            uGUI = go.AddComponent<TextMeshProUGUI>();
            uGUI.text = forceUpper ? text.ToUpperInvariant() : text;
            uGUI.fontSize = fontSize;
            uGUI.color = color ?? Color.white;
            return go;
        }

        public static GameObject CreateToggle(bool value, string text, GameObject parent, UnityAction<bool> onValueChangedAction = null,
            int fontSize = 60, bool forceUpper = true, Color? color = null, TMP_FontAsset font = null, Material fontMaterial = null,
            TextAlignmentOptions? alignmentOptions = null)
        {
            GameObject go = CreateText(text, parent, out _, fontSize, forceUpper, color);
            go.name = "Toggle";
            var toggle = go.AddComponent<MenuToggle>();
            toggle.isOn = value;
            toggle.onValueChanged = onValueChangedAction;
            return go;
        }
    }

    /// <summary>The toggle in a menu: flipping it calls back with the new value.</summary>
    public class MenuToggle : MonoBehaviour
    {
        public bool isOn;
        internal UnityAction<bool> onValueChanged;

        public void Flip()
        {
            isOn = !isOn;
            onValueChanged?.Invoke(isOn);
        }
    }
}
