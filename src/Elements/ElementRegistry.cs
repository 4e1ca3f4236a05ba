/*
 * Sorts cards into elements and computes element power from the cards a player holds. Of
 * classifies a single CardInfo: it excludes buff-card names, then looks the name up in the
 * Explicit table, then falls back to matching whole words of the name against per-element keyword
 * lists. Count, Has and Copies run over a player's non-null current cards. Power uses Copies and
 * Count to turn buff-card copies into a multiplier. BuffCard links each element to its buff-card
 * name, Gated maps certain card names to an element, and ColorOf gives each element a tint.
 */
using System.Collections.Generic;
using System.Linq;

namespace TordeMex.Elements
{
    public static class ElementRegistry
    {
        public const string FireRounds = "Fire Rounds";
        public const string FireTrail = "Fire Trail";
        public const string Inferno = "Inferno";
        public const string ArcRounds = "Arc Rounds";
        public const string StunRounds = "Overcharge";
        public const string Thunderstorm = "Thunderstorm";
        public const string FrostRounds = "Frost Rounds";
        public const string BrainFreeze = "Brain Freeze";
        public const string Permafrost = "Permafrost";
        public const string VenomRounds = "Venom Rounds";
        public const string Corrosion = "Corrosion";
        public const string Pandemic = "Pandemic";
        public const string EventHorizon = "Event Horizon";
        public const string TectonicGrip = "Tectonic Grip";
        public const string RaiseEarth = "Raise Earth";
        public const string Bedrock = "Bedrock";
        public const string Skyward = "Skyward";
        public const string GaleThrow = "Gale Throw";
        public const string JetStream = "Jet Stream";
        public const string Unmake = "Unmake";
        public const string PhaseRounds = "Rift Rounds";
        public const string Oblivion = "Oblivion";

        /// <summary>
        /// Each of the eight listed elements maps to the name of its buff card. Power indexes this
        /// dictionary directly, so an element missing from it would throw.
        /// </summary>
        public static readonly Dictionary<Element, string> BuffCard = new Dictionary<Element, string>
        {
            { Element.Fire, Inferno },
            { Element.Lightning, Thunderstorm },
            { Element.Ice, Permafrost },
            { Element.Poison, Pandemic },
            { Element.Gravity, EventHorizon },
            { Element.Earth, Bedrock },
            { Element.Air, JetStream },
            { Element.Void, Oblivion },
        };

        /// <summary>
        /// Maps card names, compared case-insensitively, to an element: all eight buff cards plus
        /// Fire Trail, Overcharge, Combustion, Shatter and Contagion. Combustion, Shatter and
        /// Contagion are const strings, so they can be used here even though they are declared
        /// further down.
        /// </summary>
        public static readonly Dictionary<string, Element> Gated = new Dictionary<string, Element>(System.StringComparer.OrdinalIgnoreCase)
        {
            { Inferno, Element.Fire },
            { Thunderstorm, Element.Lightning },
            { Permafrost, Element.Ice },
            { Pandemic, Element.Poison },
            { EventHorizon, Element.Gravity },
            { Bedrock, Element.Earth },
            { JetStream, Element.Air },
            { Oblivion, Element.Void },
            { FireTrail, Element.Fire },
            { StunRounds, Element.Lightning },
            { Combustion, Element.Fire },
            { Shatter, Element.Ice },
            { Contagion, Element.Poison },
        };

        public const string Combustion = "Combustion";
        public const string Shatter = "Shatter";
        public const string Contagion = "Contagion";
        public const string StoneSkin = "Stone Skin";
        public const string Updraft = "Updraft";
        public const string Hollow = "Hollow";
        public const string RiftRounds = "Rift Rounds";

        /// <summary>
        /// Returns null for a null or unnamed card and for any buff card, so buff cards never count
        /// toward their own element.
        /// </summary>
        public static Element? Of(CardInfo card)
        {
            if (card == null || string.IsNullOrEmpty(card.cardName))
            {
                return null;
            }
            if (BuffCard.ContainsValue(card.cardName))
            {
                return null;
            }
            if (Explicit.TryGetValue(card.cardName, out Element explicitElement))
            {
                return explicitElement;
            }
            // The name is lowercased and split on spaces, dashes, underscores and dots. Only whole
            // words match, so "Flame-Thrower" gives "flame" and maps to Fire, while "Fireball"
            // stays one word and maps to nothing.
            string[] words = card.cardName.ToLowerInvariant().Split(new[] { ' ', '-', '_', '.' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (KeyValuePair<Element, string[]> kv in Words)
            {
                // The first entry, in the dictionary's enumeration, that contains any of the
                // name's words wins. A name with keywords from two elements takes only one of
                // them.
                if (words.Any(w => kv.Value.Contains(w)))
                {
                    return kv.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Explicit names take priority over the keyword match. For example, "Tank" maps to Earth,
        /// although no keyword in its name would.
        /// </summary>
        private static readonly Dictionary<string, Element> Explicit = new Dictionary<string, Element>(System.StringComparer.OrdinalIgnoreCase)
        {
            { FireRounds, Element.Fire },
            { FireTrail, Element.Fire },
            { ArcRounds, Element.Lightning },
            { StunRounds, Element.Lightning },
            { FrostRounds, Element.Ice },
            { BrainFreeze, Element.Ice },
            { VenomRounds, Element.Poison },
            { Corrosion, Element.Poison },
            { "Gravity Crush", Element.Gravity },
            { "Gravity Well", Element.Gravity },
            { TectonicGrip, Element.Earth },
            { RaiseEarth, Element.Earth },
            { Skyward, Element.Air },
            { GaleThrow, Element.Air },
            { Unmake, Element.Void },

            { Combustion, Element.Fire },
            { Shatter, Element.Ice },
            { Contagion, Element.Poison },
            { StoneSkin, Element.Earth },
            { Updraft, Element.Air },
            { Hollow, Element.Void },
            { RiftRounds, Element.Void },
            { "Explosive Bullet", Element.Fire },
            { "Timed Detonation", Element.Fire },
            { "Bombs Away", Element.Fire },
            { "Thruster", Element.Fire },
            { "Static Field", Element.Lightning },
            { "Dazzle", Element.Lightning },
            { "Cold Bullets", Element.Ice },
            { "Chilling Presence", Element.Ice },
            { "Frost Slam", Element.Ice },
            { "Poison", Element.Poison },
            { "Toxic Cloud", Element.Poison },
            { "Decay", Element.Poison },
            { "Parasite", Element.Poison },
            { "Supernova", Element.Gravity },
            { "Tank", Element.Earth },
            { "Defender", Element.Earth },
            { "Huge", Element.Earth },
            { "Big Bullet", Element.Earth },
            { "Fastball", Element.Air },
            { "Quick Shot", Element.Air },
            { "Wind Up", Element.Air },
            { "Teleport", Element.Void },
            { "Drill Ammo", Element.Void },
            { "Silence", Element.Void },
            { "Abyssal Countdown", Element.Void },
        };

        private static readonly Dictionary<Element, string[]> Words = new Dictionary<Element, string[]>
        {
            { Element.Fire, new[] { "fire", "flame", "flames", "burn", "burning", "ember", "embers", "blaze", "ignite", "lava", "heat", "explosive" } },
            { Element.Lightning, new[] { "lightning", "static", "shock", "shockwave", "spark", "sparks", "thunder", "volt", "zap", "emp", "electric", "storm" } },
            { Element.Ice, new[] { "ice", "icy", "frost", "frosty", "cold", "chill", "chilling", "freeze", "frozen", "snow", "glacier", "slow" } },
            { Element.Poison, new[] { "poison", "poisonous", "toxic", "venom", "acid", "plague", "decay", "corrosive" } },
            { Element.Gravity, new[] { "gravity", "graviton", "singularity", "vortex", "magnet", "magnetic" } },
            { Element.Earth, new[] { "earth", "rock", "rocks", "stone", "boulder", "quake", "earthquake", "ground", "pebble", "terra", "tectonic" } },
            { Element.Air, new[] { "air", "wind", "gust", "gale", "sky", "fly", "flight", "feather", "glide", "breeze", "tornado", "updraft" } },
            { Element.Void, new[] { "void", "null", "abyss", "rift", "oblivion", "phase", "phasing", "shadow", "erase", "nothing", "ethereal" } },
        };

        /// <summary>
        /// Gives an empty sequence if the player, its data or its card list is null, and skips null
        /// entries. The counting methods below therefore return 0 rather than failing.
        /// </summary>
        private static IEnumerable<CardInfo> Cards(Player p)
        {
            if (p == null || p.data == null || p.data.currentCards == null)
            {
                return Enumerable.Empty<CardInfo>();
            }
            return p.data.currentCards.Where(c => c != null);
        }

        /// <summary>
        /// Buff cards are never counted, because Of returns null for them.
        /// </summary>
        public static int Count(Player p, Element e)
        {
            return Cards(p).Count(c => Of(c) == e);
        }

        public static bool Has(Player p, Element e)
        {
            return Count(p, e) > 0;
        }

        /// <summary>
        /// Matches the exact card name, ignoring case, so it counts copies of one named card rather
        /// than an element.
        /// </summary>
        public static int Copies(Player p, string cardName)
        {
            return Cards(p).Count(c => string.Equals(c.cardName, cardName, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The multiplier is 1 with no buff copies. Otherwise it is 1 + copies × (0.30 + 0.10 ×
        /// element cards). For example, 2 Inferno copies and 3 Fire cards give 1 + 2 × 0.60 = 2.2.
        /// </summary>
        public static float Power(Player p, Element e)
        {
            int copies = Copies(p, BuffCard[e]);
            if (copies == 0)
            {
                return 1f;
            }
            return 1f + (copies * (0.30f + 0.10f * Count(p, e)));
        }

        public static UnityEngine.Color ColorOf(Element e)
        {
            // Gravity has no case here and takes the default purple.
            switch (e)
            {
                case Element.Fire: return new UnityEngine.Color(1.00f, 0.50f, 0.15f);
                case Element.Lightning: return new UnityEngine.Color(0.55f, 0.85f, 1.00f);
                case Element.Ice: return new UnityEngine.Color(0.60f, 0.90f, 1.00f);
                case Element.Poison: return new UnityEngine.Color(0.45f, 1.00f, 0.30f);
                case Element.Earth: return new UnityEngine.Color(0.70f, 0.50f, 0.30f);
                case Element.Air: return new UnityEngine.Color(0.85f, 0.95f, 1.00f);
                case Element.Void: return new UnityEngine.Color(0.35f, 0.10f, 0.55f);
                default: return new UnityEngine.Color(0.70f, 0.30f, 1.00f);
            }
        }
    }
}
