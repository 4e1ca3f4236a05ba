using System.Collections.Generic;
using System.Linq;
using UnboundLib;
using UnboundLib.Utils;
using UnityEngine;

namespace TordeMex.Elements
{
    // Stamps "[FIRE] " onto the element cards' own descriptions so the element is
    // legible during a pick. No custom panel, no hover-hook: the game already renders
    // CardInfo.cardDestription on its own card faces (including the pick carousel), so
    // tagging the card data once covers every way a card is shown.
    internal static class ElementTags
    {
        /// <summary>
        /// Keyed by CardInfo instance, so repeated TagAll calls never prefix the same card twice.
        /// </summary>
        private static readonly HashSet<CardInfo> tagged = new HashSet<CardInfo>();

        // Tag every element card currently known, so it is legible however it is
        // presented: a pick, an inspection, or the player's own card sheet.
        public static void TagAll()
        {
            var cards = new List<CardInfo>();
            try
            {
                foreach (Card card in CardManager.cards.Values)
                {
                    if (card != null && card.cardInfo != null)
                    {
                        cards.Add(card.cardInfo);
                    }
                }
            }
            catch
            {
                // UnboundLib's card pool may not be populated; the live ones below still tag.
            }
            if (CardChoice.instance != null && CardChoice.instance.cards != null)
            {
                // Live pick cards are added too; the Distinct below drops any that also came from
                // the pool.
                cards.AddRange(CardChoice.instance.cards.Where(c => c != null));
            }
            int changed = 0;
            foreach (var card in cards.Distinct())
            {
                if (Tag(card))
                {
                    changed++;
                }
            }
            if (changed > 0)
            {
                EpicGamerPlugin.Log("Tagged " + changed + " cards with their element");
            }
        }

        private static bool Tag(CardInfo card)
        {
            // Skipped cards return false, which keeps them out of the change count.
            if (card == null || tagged.Contains(card) || string.IsNullOrEmpty(card.cardName))
            {
                return false;
            }
            // A buff card keeps its element's colour but says it does something
            // specific -- "strengthen the element", not "it IS the element".
            string label;
            Element el;
            // Buff names are checked first and matched ignoring case, so a buff card gets the BUFF
            // label even if ElementRegistry.Of would also match it. When nothing matches,
            // FirstOrDefault returns a default pair whose Value is null.
            var buff = ElementRegistry.BuffCard.FirstOrDefault(kv =>
                string.Equals(kv.Value, card.cardName, System.StringComparison.OrdinalIgnoreCase));
            if (buff.Value != null)
            {
                el = buff.Key;
                label = el.ToString().ToUpper() + " BUFF";
            }
            else
            {
                Element? maybe = ElementRegistry.Of(card);
                if (maybe == null)
                {
                    return false;
                }
                el = maybe.Value;
                label = el.ToString().ToUpper();
            }
            // The card is marked before the text check, so a description that already carries the
            // label still counts and is never looked at again.
            tagged.Add(card);

            string hex = ColorUtility.ToHtmlStringRGB(Bright(ElementRegistry.ColorOf(el)));
            string prefix = "<b><color=#" + hex + ">[" + label + "]</color></b> ";
            string text = card.cardDestription ?? "";
            // The prefix is skipped when the label text is already in the description.
            if (!text.Contains("[" + label + "]"))
            {
                card.cardDestription = prefix + text;
            }
            return true;
        }

        // Some element colours (void purple, shock blue) read near-black on the dark
        // card-face description; brighten only those until they stay legible.
        private static Color Bright(Color c)
        {
            // Example: a colour whose brightest channel is 0.6 moves 35% toward white, so that
            // channel becomes 0.6 + 0.35 * 0.4 = 0.74.
            return Mathf.Max(c.r, Mathf.Max(c.g, c.b)) < 0.75f
                ? Color.Lerp(c, Color.white, 0.35f)
                : c;
        }
    }
}
