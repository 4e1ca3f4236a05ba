/*
 * Checks what plugin start-up leaves behind. It looks at the Harmony patches, the cards built and
 * the ones offered, one registration per game-mode hook, the credits and menu entry, the written
 * config file and the announcer object. The counts fix the plugin's present content, so adding a
 * card, patch or config entry means changing them here.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using TordeMex;
using UnboundLib.GameModes;
using UnboundLib.Utils;
using Xunit;

namespace EpicGamerMoments.Tests
{
    [Collection("Plugin")]
    public class StartTests
    {
        public StartTests()
        {
            Host.NewMatch();
        }

        [Fact]
        public void PluginStartPatchesBuildsCardsAndBindsConfig()
        {
            var patched = Harmony.GetAllPatchedMethods().ToArray();
            // Eleven patched methods carry twelve prefixes and postfixes between them, so one
            // method has two.
            Assert.Equal(11, patched.Length);
            int patchClasses = patched.Select(Harmony.GetPatchInfo)
                .Sum(info => info.Prefixes.Count + info.Postfixes.Count);
            Assert.Equal(12, patchClasses);

            Card[] cards = CardManager.cards.Values.ToArray();
            // 55 cards are built but only 37 are enabled. Disabled cards must stay out of the pick
            // pool, which holds exactly the 37.
            Assert.Equal(55, cards.Length);
            Assert.Contains(cards, c => c.cardInfo.cardName == "Clutch");
            Assert.Contains(cards, c => c.cardInfo.cardName == "Fire Rounds");
            Assert.Equal(37, cards.Count(c => c.enabled));
            Assert.All(cards.Where(c => !c.enabled), c => Assert.DoesNotContain(c.cardInfo, CardChoice.instance.cards));
            Assert.Equal(37, CardChoice.instance.cards.Length);

            // Each hook is registered once. A second registration would run the plugin's handler
            // twice per event.
            foreach (string hook in new[] { GameModeHooks.HookGameStart, GameModeHooks.HookPointStart, GameModeHooks.HookPointEnd,
                GameModeHooks.HookPickStart, GameModeHooks.HookPickEnd })
                Assert.Equal(1, GameModeManager.HookCount(hook));

            Assert.Equal(new[] { "Valtemex" }, UnboundLib.Unbound.Credits[EpicGamerPlugin.ModName]);
            Assert.Contains(EpicGamerPlugin.ModName, UnboundLib.Unbound.MenuNames);

            // The config file is read from disk, so these lines prove the bound entries were
            // written. Challenges default to off while the individual challenge toggles default to
            // on.
            string[] lines = File.ReadAllLines(Host.ConfigFile);
            Assert.Contains("[Challenges]", lines);
            Assert.Contains("Enabled = false", lines);
            Assert.Equal(19, lines.Count(l => l.Contains(" = ")));
            Assert.Contains("Sharpshooter = true", lines);
            Assert.Contains("Into the Void = true", lines);
            Assert.NotNull(UnityEngine.GameObject.Find("EpicGamerAnnouncer").GetComponent<MomentBanner>());
        }
    }
}
