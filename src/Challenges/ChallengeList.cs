/*
 * Holds the static challenge catalog. Each ChallengeDef carries display text, a numeric target, a
 * reward description and an optional Unlock test with a matching hint. All lists the eighteen
 * challenges and Get finds one by its ChallengeId. The two helpers check a player's cards and gun
 * for the Unlock tests: eight entries leave Unlock null and the other ten use the helpers.
 */
using System;
using System.Linq;

namespace TordeMex.Challenges
{
    public class ChallengeDef
    {
        public ChallengeId Id;
        public string Name;
        public string Goal;
        /// <summary>
        /// The amount of progress the Goal needs; its unit depends on the goal, for example hits,
        /// kills or seconds.
        /// </summary>
        public int Target;
        /// <summary>
        /// Display text only; it is shown in the completion burst and is not parsed here.
        /// </summary>
        public string Reward;
        // Returns true when the player qualifies.
        public Func<Player, bool> Unlock;
        public string UnlockHint;
    }

    public static class ChallengeList
    {
        /// <summary>
        /// True when any current card's name matches one of the given names exactly, case included.
        /// A missing player, data or card list counts as not having the card, and null cards are
        /// skipped.
        /// </summary>
        public static bool HasCard(Player p, params string[] names)
        {
            return p != null && p.data != null && p.data.currentCards != null
                && p.data.currentCards.Any(c => c != null && names.Contains(c.cardName));
        }

        private static bool HasBounces(Player p)
        {
            // True only when the player's gun has at least one reflect; any missing link in the
            // chain gives false instead of throwing.
            return p != null && p.data != null && p.data.weaponHandler != null
                && p.data.weaponHandler.gun != null && p.data.weaponHandler.gun.reflects > 0;
        }

        /// <summary>
        /// Get indexes this array by the numeric value of ChallengeId, so entries must stay in enum
        /// order with no gaps; a new challenge has to go in at its matching position.
        /// </summary>
        public static readonly ChallengeDef[] All = new[]
        {
            new ChallengeDef { Id = ChallengeId.Sharpshooter,   Name = "Sharpshooter",     Goal = "Land bullets",                          Target = 25, Reward = "+25% damage, +40% bullet speed" },
            new ChallengeDef { Id = ChallengeId.Untouchable,    Name = "Untouchable",       Goal = "Block bullets",                         Target = 10, Reward = "-40% block cooldown" },
            new ChallengeDef { Id = ChallengeId.SerialClutcher, Name = "Serial Clutcher",   Goal = "Kill while below 25% HP",               Target = 3,  Reward = "+50% max HP" },
            new ChallengeDef { Id = ChallengeId.Marathon,       Name = "Marathon",          Goal = "Seconds airborne in a fight",           Target = 60, Reward = "+1 jump, -20% gravity" },
            new ChallengeDef { Id = ChallengeId.Underdog,       Name = "Underdog",          Goal = "Win a point after losing 5 in a row",   Target = 1,  Reward = "+1 life" },
            new ChallengeDef { Id = ChallengeId.Pacifist,       Name = "Pacifist",          Goal = "Win a point without shooting",          Target = 1,  Reward = "+1 bullet per shot" },
            new ChallengeDef { Id = ChallengeId.Rampage,        Name = "Rampage",           Goal = "Get kills",                             Target = 10, Reward = "+15% damage, +15% move speed" },
            new ChallengeDef { Id = ChallengeId.HitStreak,      Name = "Hit Streak",        Goal = "Bullets hit in a row without missing",  Target = 5,  Reward = "+33% attack speed" },
            new ChallengeDef { Id = ChallengeId.BounceLord,     Name = "Bounce Lord",       Goal = "Kill with a bounced bullet",            Target = 1,  Reward = "+2 bounces", Unlock = HasBounces, UnlockHint = "Get a card that makes bullets bounce" },
            new ChallengeDef { Id = ChallengeId.TrickShot,      Name = "Trick Shot",        Goal = "Kill with a bullet that bounced 2+ times", Target = 1, Reward = "+50% damage per bounce", Unlock = HasBounces, UnlockHint = "Get a card that makes bullets bounce" },
            new ChallengeDef { Id = ChallengeId.CrowdControl,   Name = "Crowd Control",     Goal = "Catch 2+ enemies in one gravity zone",  Target = 1,  Reward = "+50% gravity zone size", Unlock = p => HasCard(p, "Gravity Crush", "Gravity Well"), UnlockHint = "Get Gravity Crush or Gravity Well" },
            new ChallengeDef { Id = ChallengeId.Snipe,          Name = "Snipe",             Goal = "Hit a player with an object thrown from across the map", Target = 1, Reward = "+60% bullet speed, +20% damage", Unlock = p => HasCard(p, "Gale Throw"), UnlockHint = "Get Gale Throw" },
            new ChallengeDef { Id = ChallengeId.Pyromaniac,     Name = "Pyromaniac",        Goal = "Seconds of enemies burning",            Target = 20, Reward = "+50% burn damage", Unlock = p => HasCard(p, "Fire Rounds", "Fire Trail"), UnlockHint = "Get Fire Rounds or Fire Trail" },
            new ChallengeDef { Id = ChallengeId.Overload,       Name = "Overload",          Goal = "Hits with Lightning cards",             Target = 25, Reward = "+1 arc, Overcharge needs 1 fewer hit", Unlock = p => HasCard(p, "Arc Rounds", "Overcharge"), UnlockHint = "Get Arc Rounds or Overcharge" },
            new ChallengeDef { Id = ChallengeId.ColdBlooded,    Name = "Cold Blooded",      Goal = "Kill slipping or brain-frozen enemies", Target = 3,  Reward = "Ice effects last 50% longer", Unlock = p => HasCard(p, "Frost Rounds", "Brain Freeze"), UnlockHint = "Get Frost Rounds or Brain Freeze" },
            new ChallengeDef { Id = ChallengeId.PlagueDoctor,   Name = "Plague Doctor",     Goal = "Seconds of enemies poisoned",           Target = 30, Reward = "Poisoned enemies can't heal", Unlock = p => HasCard(p, "Venom Rounds", "Corrosion"), UnlockHint = "Get Venom Rounds or Corrosion" },
            new ChallengeDef { Id = ChallengeId.Landslide,      Name = "Landslide",         Goal = "Kills within 3s of using an Earth power", Target = 3, Reward = "+50% platform size & time, longer drags", Unlock = p => HasCard(p, "Tectonic Grip", "Raise Earth"), UnlockHint = "Get Tectonic Grip or Raise Earth" },
            new ChallengeDef { Id = ChallengeId.IntoTheVoid,    Name = "Into the Void",     Goal = "Erase the ground under an enemy who then dies", Target = 1, Reward = "Unmake erases a much wider area", Unlock = p => HasCard(p, "Unmake"), UnlockHint = "Get Unmake" },
        };

        public static ChallengeDef Get(ChallengeId id)
        {
            // An id whose value has no entry at that position throws IndexOutOfRangeException.
            return All[(int)id];
        }
    }
}
