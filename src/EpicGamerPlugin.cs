/*
 * Entry point of a BepInEx plugin for ROUNDS. Awake stores the logger, hands the config to
 * ChallengeState, applies the Harmony patches in this assembly and initialises the lobby toggle.
 * Start builds the custom cards, registers challenge rewards, credits, a settings menu, a
 * handshake and five game-mode hooks, and creates one persistent object that carries the banner,
 * challenge HUD and lobby toggle components. The hooks then reset and advance the moments tracker,
 * challenge tracker and element systems at game, point and pick boundaries in a fixed order. A
 * Harmony postfix forwards each player death to those same three systems.
 */
using System.Collections;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using TordeMex.Cards;
using TordeMex.Challenges;
using TordeMex.Elements;
using UnboundLib;
using UnboundLib.Cards;
using UnboundLib.GameModes;
using UnityEngine;
using UnityEngine.Events;

namespace TordeMex
{
    /// <summary>
    /// Unbound must be present for the plugin to load, while RWF is a soft dependency and may be
    /// absent.
    /// </summary>
    [BepInDependency("com.willis.rounds.unbound", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("io.olavim.rounds.rwf", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInPlugin(ModId, ModName, Version)]
    [BepInProcess("Rounds.exe")]
    public class EpicGamerPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// ModId is also the Harmony instance id and the handshake id used in Start.
        /// </summary>
        public const string ModId = "com.valtemex.rounds.epicgamermoments";
        public const string ModName = "Valtemex's Epic Gamer Moments";
        public const string ModInitials = "VALTEMEX";
        public const string Version = "0.9.3";

        /// <summary>
        /// Static so that the static Log helper can reach it; it stays null until Awake has run.
        /// </summary>
        private static ManualLogSource logger;

        private void Awake()
        {
            logger = Logger;
            ChallengeState.Init(Config);
            // PatchAll applies every Harmony-annotated class in this assembly, including
            // PlayerDiedPatch below and the jump patch for pinned players.
            new Harmony(ModId).PatchAll();
            LobbyToggle.Init();
        }

        private void Start()
        {
            CustomCard.BuildCard<ClutchCard>();
            CustomCard.BuildCard<LastBulletCard>();
            CustomCard.BuildCard<ParryGodCard>();
            CustomCard.BuildCard<HypeTrainCard>();
            CustomCard.BuildCard<MainCharacterCard>();
            CustomCard.BuildCard<LowDiffCard>();
            CustomCard.BuildCard<ComebackKidCard>();
            CustomCard.BuildCard<GravityCrushCard>();
            CustomCard.BuildCard<GravityWellCard>();
            CustomCard.BuildCard<FireRoundsCard>();
            CustomCard.BuildCard<FireTrailCard>();
            CustomCard.BuildCard<InfernoCard>();
            CustomCard.BuildCard<ArcRoundsCard>();
            CustomCard.BuildCard<StunRoundsCard>();
            CustomCard.BuildCard<ThunderstormCard>();
            CustomCard.BuildCard<FrostRoundsCard>();
            CustomCard.BuildCard<BrainFreezeCard>();
            CustomCard.BuildCard<PermafrostCard>();
            CustomCard.BuildCard<VenomRoundsCard>();
            CustomCard.BuildCard<CorrosionCard>();
            CustomCard.BuildCard<PandemicCard>();
            CustomCard.BuildCard<EventHorizonCard>();
            CustomCard.BuildCard<TectonicGripCard>();
            CustomCard.BuildCard<RaiseEarthCard>();
            CustomCard.BuildCard<BedrockCard>();
            CustomCard.BuildCard<SkywardCard>();
            CustomCard.BuildCard<GaleThrowCard>();
            CustomCard.BuildCard<JetStreamCard>();
            CustomCard.BuildCard<UnmakeCard>();
            CustomCard.BuildCard<PhaseRoundsCard>();
            CustomCard.BuildCard<OblivionCard>();
            CustomCard.BuildCard<CombustionCard>();
            CustomCard.BuildCard<ShatterCard>();
            CustomCard.BuildCard<ContagionCard>();
            CustomCard.BuildCard<StoneSkinCard>();
            CustomCard.BuildCard<UpdraftCard>();
            CustomCard.BuildCard<HollowCard>();

            // Challenge rewards are registered only after all cards have been built.
            ChallengeRewards.Register();

            Unbound.RegisterCredits(ModName, new[] { "Valtemex" }, new string[0], new string[0]);
            // The menu's open action is empty; ChallengeState.BuildMenu fills in the menu
            // contents.
            Unbound.RegisterMenu(ModName, () => { }, ChallengeState.BuildMenu, null, true);
            // ChallengeState.Push is the callback Unbound runs for this mod's handshake.
            Unbound.RegisterHandshake(ModId, ChallengeState.Push);
            // Every hook is a coroutine that does its work at once and ends with yield break, so
            // none of them holds up the game mode.
            GameModeManager.AddHook(GameModeHooks.HookGameStart, OnGameStart);
            GameModeManager.AddHook(GameModeHooks.HookPointStart, OnPointStart);
            GameModeManager.AddHook(GameModeHooks.HookPointEnd, OnPointEnd);
            GameModeManager.AddHook(GameModeHooks.HookPickStart, OnPickStart);
            GameModeManager.AddHook(GameModeHooks.HookPickEnd, OnPickEnd);

            // DontDestroyOnLoad keeps this single object, and the three components on it, alive
            // across scene loads.
            var go = new GameObject("EpicGamerAnnouncer");
            DontDestroyOnLoad(go);
            go.AddComponent<MomentBanner>();
            go.AddComponent<ChallengeHud>();
            go.AddComponent<LobbyToggle>();

            StartCoroutine(TagCardsOnceLoaded());
        }

        // Tag the cards shortly after startup and once more later, so cards that
        // finish loading late are tagged as well.
        private IEnumerator TagCardsOnceLoaded()
        {
            // Realtime waits ignore time scale, so tagging runs about 3 and 13 seconds after Start
            // even while the game is paused or slowed.
            yield return new WaitForSecondsRealtime(3f);
            ElementTags.TagAll();
            yield return new WaitForSecondsRealtime(10f);
            ElementTags.TagAll();
        }

        internal static void Log(string msg)
        {
            // The null-conditional makes Log a no-op if called before Awake has set the logger.
            logger?.LogInfo(msg);
        }

        private static IEnumerator OnGameStart(IGameModeHandler gm)
        {
            // Trackers and UI are cleared first; then the challenge state is locked in, rewards
            // are reset and the challenge tracker is set up, in that order.
            MomentsTracker.ResetAllForNewGame();
            MomentBanner.Clear();
            ChallengeHud.Clear();
            ChallengeState.LockInForGame();
            ChallengeRewards.ResetForGame();
            ChallengeTracker.SetupForGame();
            // Cards are tagged again at game start, as they are at every pick start.
            ElementTags.TagAll();
            yield break;
        }

        private static IEnumerator OnPointStart(IGameModeHandler gm)
        {
            MomentsTracker.ForEach(t => t.OnPointStart());
            // EnsureLocal runs before the per-tracker point-start calls, here and at pick start.
            ChallengeTracker.EnsureLocal();
            ChallengeTracker.ForEach(t => t.OnPointStart());
            yield break;
        }

        private static IEnumerator OnPointEnd(IGameModeHandler gm)
        {
            MomentsTracker.ForEach(t => t.OnPointEnd());
            ChallengeTracker.ForEach(t => t.OnPointEnd());
            // Destroying every GravityPin also gives back the movement speed each pin took away,
            // through its OnDestroy.
            GravityPin.ClearAll();
            ElementHits.ResetForPoint();
            yield break;
        }

        private static IEnumerator OnPickStart(IGameModeHandler gm)
        {
            ChallengeTracker.EnsureLocal();
            // PickPhase stays true from pick start until OnPickEnd clears it.
            ChallengeHud.PickPhase = true;
            ElementTags.TagAll();
            yield break;
        }

        private static IEnumerator OnPickEnd(IGameModeHandler gm)
        {
            ChallengeHud.PickPhase = false;
            yield break;
        }
    }

    /// <summary>
    /// The patched method is named by string, so the patch applies to PlayerManager's PlayerDied.
    /// </summary>
    [HarmonyPatch(typeof(PlayerManager), "PlayerDied")]
    internal static class PlayerDiedPatch
    {
        /// <summary>
        /// As a postfix this runs after the original death handling, and the player argument is
        /// bound by name to the original's parameter.
        /// </summary>
        private static void Postfix(Player player)
        {
            ChallengeTracker.HandleDeath(player);
            MomentsTracker.HandleDeath(player);
            ElementDeaths.Handle(player);
        }
    }
}
