/*
 * Defines the element cards a player can pick, plus the game-side logic and short visual effects
 * behind some of them. Cards that grant an active ability override OnAddCard to call Ensure on a
 * per-player component; the rest only supply display data. A Harmony postfix on card drawing
 * rerolls any draw the picking player may not receive. ElementDeaths is the shared death hook for
 * Combustion and Contagion: it reads the dying player's element snapshot, damages or infects
 * nearby enemies, and spawns FireBurst, VenomCloud and ToxicLink for feedback. FireBurst,
 * RiftShard and ToxicLink each build their own GameObject in a static method, animate it from
 * elapsed time in Update, and destroy it when done.
 */
using System.Linq;
using TordeMex.Art;
using TordeMex.Challenges;
using UnityEngine;

namespace TordeMex.Elements
{
    /// <summary>
    /// Earth card that gives the player the rock-platform ability; its stat lines are fixed display
    /// text, so the numbers they quote are not computed here.
    /// </summary>
    public class RaiseEarthCard : ElementCard
    {
        protected override string Title => "Raise Earth";
        protected override Element Element => Element.Earth;

        protected override string GetDescription() =>
            "Block to raise a rock platform at your cursor. It crumbles after 5 seconds.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override GameObject GetCardArt() => CardArt.Template<RaiseEarthArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Platform", "4 wide (+1.5 per stack)"),
            Stat("Lasts", "5s"),
        };

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Runs on each copy of this card added, attaching or reusing EarthCaster on the
            // player.
            EarthCaster.Ensure(player);
        }
    }

    /// <summary>
    /// Earth buff card: it supplies only title, element, theme, art and stats, leaving description
    /// and rarity to ElementBuffCard, and adds no behaviour of its own here.
    /// </summary>
    public class BedrockCard : ElementBuffCard
    {
        protected override string Title => "Bedrock";
        protected override Element Element => Element.Earth;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override GameObject GetCardArt() => CardArt.Template<BedrockArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Platform size & time", "+30%+"),
            Stat("Drag time & max piece size", "+30%+"),
        };
    }

    /// <summary>
    /// Air card granting flight and gliding through the AirFlight component.
    /// </summary>
    public class SkywardCard : ElementCard
    {
        protected override string Title => "Skyward";
        protected override Element Element => Element.Air;

        protected override string GetDescription() =>
            "Hold jump in the air to fly for 3 seconds. When it runs out, keep holding to glide - forever. Landing refills your flight.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<SkywardArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Flight", "3s (+1s per stack)"),
            Stat("Glide", "Unlimited"),
        };

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            AirFlight.Ensure(player);
        }
    }

    /// <summary>
    /// Air card granting the grab-and-fling ability through AirThrower; the third stat passes
    /// false, unlike the other stats.
    /// </summary>
    public class GaleThrowCard : ElementCard
    {
        protected override string Title => "Gale Throw";
        protected override Element Element => Element.Air;

        protected override string GetDescription() =>
            "Block to grab the loose object under your cursor. Swing it for a second and it's flung the way you moved.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<GaleThrowArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Hold", "1s"),
            Stat("Unlocks", "Snipe challenge"),
            Stat("Uses", "Block cooldown", false),
        };

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            AirThrower.Ensure(player);
        }
    }

    /// <summary>
    /// Air buff card with display data only; like Bedrock, description and rarity come from
    /// ElementBuffCard.
    /// </summary>
    public class JetStreamCard : ElementBuffCard
    {
        protected override string Title => "Jet Stream";
        protected override Element Element => Element.Air;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<JetStreamArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Flight time & speed", "+30%+"),
            Stat("Glide", "Slower fall"),
            Stat("Throw power & hold", "+30%+"),
        };
    }

    /// <summary>
    /// Void card granting map-piece erasing through VoidCaster.
    /// </summary>
    public class UnmakeCard : ElementCard
    {
        protected override string Title => "Unmake";
        protected override Element Element => Element.Void;

        protected override string GetDescription() =>
            "Block to erase the solid map piece under your cursor. It's gone until the end of the point.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<UnmakeArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Erase", "Map piece"),
            Stat("Uses", "Block cooldown", false),
        };

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            VoidCaster.Ensure(player);
        }
    }

    /// <summary>
    /// Shown in game as "Rift Rounds". It has no OnAddCard override, so taking it attaches no
    /// component from this class; RiftShard is the visual used for its stab.
    /// </summary>
    public class PhaseRoundsCard : ElementCard
    {
        protected override string Title => "Rift Rounds";
        protected override Element Element => Element.Void;

        protected override string GetDescription() =>
            "When your bullet hits a wall, a rift opens beside the nearest enemy and a void shard stabs them.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<RiftRoundsArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Shard damage", "30% of bullet per stack"),
            Stat("Range", "15"),
        };
    }

    /// <summary>
    /// Fire card with no theme override. ElementDeaths counts its copies by the name "Combustion",
    /// the same text as Title.
    /// </summary>
    public class CombustionCard : ElementCard
    {
        protected override string Title => "Combustion";
        protected override Element Element => Element.Fire;

        protected override string GetDescription() =>
            "Enemies who die while burning explode, setting everyone nearby on fire. It can chain.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override GameObject GetCardArt() => CardArt.Template<CombustionArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Explosion", "15 dmg + burn"),
            Stat("Needs", "Fire", false),
        };
    }

    /// <summary>
    /// Ice card with display data only; it has no theme override and no OnAddCard here.
    /// </summary>
    public class ShatterCard : ElementCard
    {
        protected override string Title => "Shatter";
        protected override Element Element => Element.Ice;

        protected override string GetDescription() =>
            "Slipping or brain-frozen enemies take extra damage from your bullets.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override GameObject GetCardArt() => CardArt.Template<ShatterArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Damage vs chilled", "+30% per stack"),
            Stat("Needs", "Ice", false),
        };
    }

    /// <summary>
    /// Poison card; ElementDeaths counts its copies by the name "Contagion", matching Title.
    /// </summary>
    public class ContagionCard : ElementCard
    {
        protected override string Title => "Contagion";
        protected override Element Element => Element.Poison;

        protected override string GetDescription() =>
            "When a venomed enemy dies, all their venom stacks jump to the nearest enemy.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override GameObject GetCardArt() => CardArt.Template<ContagionArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Venom", "Jumps on death"),
            Stat("Needs", "Poison", false),
        };
    }

    /// <summary>
    /// Earth card that attaches the StoneSkin component when taken.
    /// </summary>
    public class StoneSkinCard : ElementCard
    {
        protected override string Title => "Stone Skin";
        protected override Element Element => Element.Earth;

        protected override string GetDescription() =>
            "Stand still on the ground for 1 second to turn to stone: you take 40% less damage until you move.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;
        protected override GameObject GetCardArt() => CardArt.Template<StoneSkinArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Damage taken (still)", "-40% (+10% per stack)"),
        };

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            StoneSkin.Ensure(player);
        }
    }

    /// <summary>
    /// Air card with display data only; it attaches no component in this class.
    /// </summary>
    public class UpdraftCard : ElementCard
    {
        protected override string Title => "Updraft";
        protected override Element Element => Element.Air;

        protected override string GetDescription() =>
            "Every jump sends out a gust that launches nearby enemies into the air.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override GameObject GetCardArt() => CardArt.Template<UpdraftArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Gust radius", "4.5 (+1 per stack)"),
        };
    }

    /// <summary>
    /// Void card with display data only; its stat text describes the hit interval dropping from 4
    /// to 3 to 2 with stacks.
    /// </summary>
    public class HollowCard : ElementCard
    {
        protected override string Title => "Hollow";
        protected override Element Element => Element.Void;

        protected override string GetDescription() =>
            "Every 4th bullet that hits you passes straight through into the void.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<HollowArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Bullets that miss you", "Every 4th (3rd, 2nd with stacks)"),
        };
    }

    /// <summary>
    /// Void buff card with display data only.
    /// </summary>
    public class OblivionCard : ElementBuffCard
    {
        protected override string Title => "Oblivion";
        protected override Element Element => Element.Void;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override GameObject GetCardArt() => CardArt.Template<OblivionArt>();
        protected override CardInfoStat[] GetStats() => new[]
        {
            Stat("Max erase size", "+30%+"),
            Stat("Erase", "Nearby small pieces too"),
        };
    }

    // Rerolls a drawn card when it is a challenge reward or needs an element
    // the picking player doesn't have.
    [HarmonyLib.HarmonyPatch(typeof(CardChoice), "GetRanomCard")]
    internal static class GatedCardsPatch
    {
        /// <summary>
        /// Set while the postfix is drawing replacement cards. The reflective call runs the patched
        /// method again, so without this flag each reroll would start its own nested reroll loop.
        /// </summary>
        private static bool rerolling;

        /// <summary>
        /// Runs after every draw. It skips nested draws and null results, and also skips when no
        /// picker can be found, so gating only applies when the picking player is known.
        /// </summary>
        private static void Postfix(CardChoice __instance, ref GameObject __result)
        {
            if (rerolling || __result == null) return;
            var picker = PickerOf(__instance);
            if (picker == null) return;

            // Draws replacements by calling the original private method through reflection, so the
            // game's own random card logic picks each reroll.
            var m = HarmonyLib.AccessTools.Method(typeof(CardChoice), "GetRanomCard");
            // The flag is cleared in finally, so an exception thrown from a reroll cannot leave
            // every later draw unpatched.
            rerolling = true;
            try
            {
                // Reward cards are always rerolled; gated cards need the element.
                for (var i = 0; i < 40 && Blocked(__result, picker); i++)
                    __result = (GameObject)m.Invoke(__instance, null);
            }
            finally
            {
                rerolling = false;
            }
        }

        /// <summary>
        /// Reward cards are blocked for everyone. A card listed in ElementRegistry.Gated is blocked
        /// only if the picker lacks its element. A null card or one without CardInfo counts as
        /// allowed, which also ends the reroll loop.
        /// </summary>
        private static bool Blocked(GameObject card, Player picker)
        {
            var info = card != null ? card.GetComponent<CardInfo>() : null;
            if (info != null && ChallengeRewards.IsRewardCard(info.cardName)) return true;
            Element required;
            return info != null && ElementRegistry.Gated.TryGetValue(info.cardName, out required)
                   && !ElementRegistry.Has(picker, required);
        }

        /// <summary>
        /// Finds the player whose playerID equals the CardChoice's pickrID. Returns null if the
        /// PlayerManager is missing or no player matches.
        /// </summary>
        private static Player PickerOf(CardChoice choice)
        {
            if (PlayerManager.instance == null) return null;
            foreach (var p in PlayerManager.instance.players)
                if (p.playerID == choice.pickrID) return p;
            return null;
        }
    }

    // Shared effects for elements that react when an enemy dies.
    public static class ElementDeaths
    {
        /// <summary>
        /// Combustion radius and per-copy damage before scaling by the burn source's fire power;
        /// ContagionRange is the venom jump distance before poison power scaling.
        /// </summary>
        public const float CombustionRadius = 4.5f;
        public const float CombustionDamage = 15f;
        public const float ContagionRange = 9f;

        /// <summary>
        /// Handles two independent reactions in order, Combustion then Contagion. The early returns
        /// in the Contagion part come after Combustion has run, so they never cancel an explosion.
        /// </summary>
        public static void Handle(Player dead)
        {
            var dying = dead != null ? dead.GetComponent<ElementStatus>() : null;
            if (dying == null) return;
            var at = dead.transform.position;

            // Both reactions read snapshot fields from the dying player's ElementStatus rather
            // than live status.
            var burnSource = dying.SnapBurnSource;
            var combustion = ElementRegistry.Copies(burnSource, "Combustion");
            if (burnSource != null && combustion > 0)
            {
                var power = ElementRegistry.Power(burnSource, Element.Fire);
                // Each copy past the first adds 1 to the radius, and the total is then scaled by
                // power; for example, 2 copies at power 1.2 give (4.5 + 1) × 1.2 = 6.6.
                var radius = (CombustionRadius + 1f * (combustion - 1)) * power;
                FireBurst.Spawn(at, radius);
                foreach (var p in PlayerManager.instance.players)
                {
                    // Skips the dead player, other dead players, and everyone on the burn source's
                    // team, which includes the burn source.
                    if (p == null || p == dead || p.data.dead || p.teamID == burnSource.teamID) continue;
                    if (Vector2.Distance(p.transform.position, at) > radius) continue;
                    // Burn is applied before damage, so a player killed by this explosion is
                    // already burning from burnSource when it dies.
                    ElementStatus.For(p).Ignite(burnSource, ElementHits.BurnDps(burnSource), ElementHits.BurnSeconds * power);
                    // Damage scales with both copies and power; 2 copies at power 1.2 deal 15 × 2
                    // × 1.2 = 36.
                    ElementDamage.Deal(p, CombustionDamage * combustion * power, burnSource);
                }
                // The banner is shown whenever the explosion triggers, even if nobody was in
                // range.
                MomentBanner.Show("COMBUSTION!", burnSource, new Color(1f, 0.5f, 0.15f));
            }

            var poisoner = dying.SnapPoisonSource;
            var stacks = dying.SnapVenomStacks;
            // Contagion needs a recorded poisoner with at least one venom stack, and the poisoner
            // must hold at least one Contagion copy.
            if (poisoner == null || stacks <= 0) return;
            if (ElementRegistry.Copies(poisoner, "Contagion") <= 0) return;
            var spreadRange = ContagionRange * ElementRegistry.Power(poisoner, Element.Poison);
            // Picks the single closest living enemy of the poisoner within the scaled range;
            // FirstOrDefault gives null if none qualifies.
            var next = PlayerManager.instance.players
                .Where(p => p != null && p != dead && !p.data.dead && p.teamID != poisoner.teamID
                            && Vector2.Distance(p.transform.position, at) <= spreadRange)
                .OrderBy(p => Vector2.Distance(p.transform.position, at))
                .FirstOrDefault();
            if (next != null)
            {
                // Moves every stack at the dead player's per-stack damage rate, with a fresh
                // duration scaled by the poisoner's poison power.
                ElementStatus.For(next).AddVenom(poisoner, dying.SnapVenomDpsPerStack, ElementHits.PoisonSeconds * ElementRegistry.Power(poisoner, Element.Poison), stacks);
                VenomCloud.Spawn(at, 1.5f);
                VenomCloud.Spawn(next.transform.position, 1.5f);
                ToxicLink.Draw(at, next.transform.position);
            }
        }
    }

    /// <summary>
    /// Expanding fire ring with a fading glow that lasts 0.45 seconds and then destroys itself.
    /// </summary>
    internal class FireBurst : MonoBehaviour
    {
        private SpriteRenderer core;
        private LineRenderer ring;
        private float radius;
        private float t;
        /// <summary>
        /// Matches the colour the one-colour Spawn overload passes, so both paths start with the
        /// same default.
        /// </summary>
        private Color color = new Color(1f, 0.6f, 0.2f);

        public static void Spawn(Vector3 at, float radius) => Spawn(at, radius, new Color(1f, 0.6f, 0.2f));

        public static void Spawn(Vector3 at, float radius, Color color)
        {
            var root = new GameObject("FireBurst");
            root.transform.position = at;
            var b = root.AddComponent<FireBurst>();
            b.radius = radius;
            b.color = color;
            b.core = root.AddComponent<SpriteRenderer>();
            b.core.sprite = ArtSprites.SoftCircle;
            b.core.sortingOrder = 70;
            var arm = new GameObject("Ring");
            arm.transform.SetParent(root.transform, false);
            b.ring = arm.AddComponent<LineRenderer>();
            // Each burst gets its own material, which Update destroys along with the object.
            b.ring.material = new Material(Shader.Find("Sprites/Default"));
            b.ring.loop = true;
            b.ring.positionCount = 40;
            b.ring.sortingOrder = 71;
        }

        private void Update()
        {
            t += Time.deltaTime;
            // Normalised progress from 0 to 1 over 0.45 seconds; every size, colour and width
            // below is driven by it.
            var phase = Mathf.Clamp01(t / 0.45f);
            // The glow grows from 0.4 to 1.4 times 1.6 × radius while its alpha drops from 0.8 to
            // 0.
            core.transform.localScale = Vector3.one * radius * 1.6f * (0.4f + phase);
            core.color = new Color(color.r, color.g, color.b, 0.8f * (1f - phase));
            // Ease-out growth: the ring moves fast at first and slows near full size. At phase
            // 0.5, r = radius × (1 − 0.25) = 0.75 × radius.
            var r = radius * (1f - (1f - phase) * (1f - phase));
            for (var i = 0; i < 40; i++)
            {
                var angle = i * Mathf.PI * 2f / 40;
                ring.SetPosition(i, transform.position + new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, 0));
            }
            // The ring is drawn a little lighter than the glow, with red and green raised by 0.2
            // and blue by 0.1, each capped at 1.
            ring.startColor = ring.endColor = new Color(Mathf.Min(1f, color.r + 0.2f), Mathf.Min(1f, color.g + 0.2f), Mathf.Min(1f, color.b + 0.1f), 1f - phase);
            // Width shrinks from 0.35 to 0.05 as the ring fades.
            ring.startWidth = ring.endWidth = 0.3f * (1f - phase) + 0.05f;
            if (phase >= 1f)
            {
                // The ring's material was made for this burst alone and goes with it.
                Destroy(ring.material);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Visual for a rift stab: a dark tear opens beside the target and a shard darts into it. This
    /// class deals no damage itself.
    /// </summary>
    internal class RiftShard : MonoBehaviour
    {
        private SpriteRenderer tear;
        private SpriteRenderer shard;
        private Player target;
        private Vector3 from;
        private float t;

        public static void Spawn(Vector3 wallPoint, Player target)
        {
            var root = new GameObject("RiftShard");
            var b = root.AddComponent<RiftShard>();
            b.target = target;
            // The tear appears 2.2 units to a randomly chosen side of the target and 1.2 units
            // above it. The position is fixed at spawn, so the tear does not follow the target.
            var side = UnityEngine.Random.value < 0.5f ? -1f : 1f;
            b.from = target.transform.position + new Vector3(side * 2.2f, 1.2f, 0);
            root.transform.position = b.from;
            b.tear = root.AddComponent<SpriteRenderer>();
            b.tear.sprite = ArtSprites.SolidCircle;
            b.tear.sortingOrder = 70;
            var arm = new GameObject("Shard");
            arm.transform.SetParent(root.transform, false);
            b.shard = arm.AddComponent<SpriteRenderer>();
            b.shard.sprite = ArtSprites.Shard;
            b.shard.sortingOrder = 71;
            // The burst is spawned where the bullet hit the wall, not at the tear.
            VoidBurst.Spawn(wallPoint);
        }

        private void Update()
        {
            t += Time.deltaTime;
            // Tear opens and closes while the shard stabs across and fades.
            var open = Mathf.Sin(Mathf.Clamp01(t / 0.4f) * Mathf.PI);
            tear.transform.localScale = new Vector3(0.35f * open + 0.01f, 1.3f * open + 0.01f, 1f);
            tear.color = new Color(0.1f, 0.02f, 0.2f, 0.95f);
            // If the target is gone, the end point falls back to the start, so the shard stays at
            // the tear.
            var end = target != null ? target.transform.position : from;
            // The shard waits 0.12 seconds and then travels for 0.12 seconds, reaching the target
            // at 0.24 seconds.
            var toward = Mathf.Clamp01((t - 0.12f) / 0.12f);
            shard.transform.position = Vector3.Lerp(from, end, toward);
            var dir = end - from;
            // The −90° offset turns the shard sprite's up axis toward the direction of travel.
            shard.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f);
            shard.transform.localScale = new Vector3(0.35f, 0.9f, 1f);
            // The shard fades out between 0.3 and 0.4 seconds, finishing as the tear closes.
            shard.color = new Color(0.75f, 0.45f, 1f, 1f - Mathf.Clamp01((t - 0.3f) / 0.1f));
            if (Mathf.Clamp01(t / 0.4f) >= 1f) Destroy(gameObject);
        }
    }

    /// <summary>
    /// Green arc from the dead player to the player the venom jumped to, fading over half a second.
    /// </summary>
    internal class ToxicLink : MonoBehaviour
    {
        private LineRenderer line;
        private float t;

        public static void Draw(Vector3 from, Vector3 to)
        {
            var root = new GameObject("ToxicLink");
            var b = root.AddComponent<ToxicLink>();
            b.line = root.AddComponent<LineRenderer>();
            b.line.material = new Material(Shader.Find("Sprites/Default"));
            b.line.positionCount = 12;
            b.line.sortingOrder = 70;
            for (var i = 0; i < 12; i++)
            {
                // Dividing by 11 makes the last of the 12 points land exactly on the end point.
                // The sine raises the middle of the line up to 1.2 units, with the peak at the
                // midpoint.
                var f = i / 11f;
                var p = Vector3.Lerp(from, to, f) + Vector3.up * Mathf.Sin(f * Mathf.PI) * 1.2f;
                b.line.SetPosition(i, p);
            }
        }

        private void Update()
        {
            t += Time.deltaTime;
            // Alpha and width both fall over 0.5 seconds, with width ending at 0.03 just before
            // the object is destroyed.
            var a = Mathf.Clamp01(t / 0.5f);
            line.startColor = new Color(0.45f, 1f, 0.3f, 1f - a);
            line.endColor = new Color(0.2f, 0.7f, 0.15f, 1f - a);
            line.startWidth = line.endWidth = 0.2f * (1f - a) + 0.03f;
            if (a >= 1f)
            {
                // The line's material was made for this link alone and goes with it.
                Destroy(line.material);
                Destroy(gameObject);
            }
        }
    }
}
