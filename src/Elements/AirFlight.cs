/*
 * Gives a player fuel-limited flight. A Harmony prefix on PlayerVelocity.FixedUpdate calls
 * PhysicsStep on every physics step. PhysicsStep refills fuel on the ground, on a wall or in
 * death. While jump is held in the air, it either pushes velocity upward and burns fuel or, once
 * fuel is spent, caps the fall speed. It leaves flying or gliding flags that the per-frame Update
 * reads to emit cloud puffs and draw a fuel gauge above the player. Only the client that owns the
 * player's view runs any of it.
 */
using HarmonyLib;
using TordeMex.Art;
using System.Collections.Generic;
using UnityEngine;

namespace TordeMex.Elements
{
    // Skyward handler: Air copies give FUEL seconds of flight. Holding jump while
    // airborne flies straight up at FlySpeed; with fuel gone you GLIDE at a soft rate. Fuel
    // refills on the ground. Cartoon cloud puffs below the player while flying.
    public class AirFlight : MonoBehaviour
    {
        /// <summary>
        /// Fuel in seconds for the first Skyward copy; MaxFuel adds ExtraSecondsPerCopy for each
        /// further copy and scales the sum by Air power.
        /// </summary>
        public const float FlightSeconds = 3f;
        public const float ExtraSecondsPerCopy = 1f;
        public const float FlySpeed = 11f;
        public const float GlideFallSpeed = 3f;

        /// <summary>
        /// Ref accessor for PlayerVelocity's private velocity field; assigning through it writes
        /// the field back.
        /// </summary>
        private static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> Velocity =
            AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");
        // a brief press (a normal jump) shouldn't spin up a flight
        private const float HoldDelay = 0.15f;

        private Player player;
        private CharacterData data;
        /// <summary>
        /// Seconds of flight left; only drained on flying steps, so it can sit a fraction below
        /// zero until the next refill.
        /// </summary>
        private float fuel;
        /// <summary>
        /// Zeroed on any step without the hold, so every new press must pass HoldDelay again.
        /// </summary>
        private float holdTime;
        private SpriteRenderer barBack, barFill;
        private readonly List<SpriteRenderer> puffs = new List<SpriteRenderer>();
        private float nextPuff;
        private int puffIndex;
        private bool flying, gliding;
        private static Sprite white;

        /// <summary>
        /// A second call returns early, so repeated calls add nothing.
        /// </summary>
        public static void Ensure(Player p)
        {
            if (p.GetComponent<AirFlight>() != null) return;
            var f = p.gameObject.AddComponent<AirFlight>();
            f.player = p;
            f.data = p.data;
        }

        private float MaxFuel
        {
            get
            {
                // Example: 2 copies at Air power 1 give (3 + 1 × 1) × 1 = 4 seconds; no copies
                // give 0, which later blocks flying entirely.
                int c = ElementRegistry.Copies(player, "Skyward");
                return c == 0 ? 0f : (FlightSeconds + ExtraSecondsPerCopy * (c - 1)) * ElementRegistry.Power(player, Element.Air);
            }
        }

        private bool IsOwner => data != null && data.view != null && data.view.IsMine;

        // called from the PlayerVelocity.FixedUpdate prefix, before gravity applies
        internal void PhysicsStep(PlayerVelocity vel)
        {
            flying = gliding = false;
            // Flags are cleared before this return, so non-owned copies of the player never change
            // velocity or show puffs.
            if (!IsOwner) return;

            float max = MaxFuel;
            bool alive = !data.dead && data.isPlaying;
            float dt = Time.fixedDeltaTime;

            // Refill comes before the hold check, so touching ground for a single step restores
            // full fuel.
            if (data.isGrounded || data.isWallGrab || !alive) fuel = max; // refill on the ground

            bool hold = alive && max > 0f && !data.isGrounded && data.input != null && data.input.jumpIsPressed;
            holdTime = hold ? holdTime + dt : 0f;
            // At a 0.02 s fixed step the hold needs about eight steps, so a tap jump passes
            // through untouched.
            if (!hold || holdTime < HoldDelay) return;

            // Vector2 is a struct, so v is a copy that only takes effect when written back at the
            // end.
            var v = Velocity(vel);
            var power = ElementRegistry.Power(player, Element.Air);
            if (fuel > 0f)
            {
                fuel -= dt;
                // Rise speed grows with the square root of power: power 4 gives 11 × 2 = 22.
                float rise = FlySpeed * Mathf.Sqrt(power);
                // Downward speed is zeroed first, then velocity climbs 90 per second toward rise
                // (+1.8 per 0.02 s step); a faster upward velocity is left alone.
                if (v.y < rise) v.y = Mathf.Min(rise, Mathf.Max(v.y, 0f) + 90f * dt);
                flying = true;
            }
            else
            {
                // the glide is a fall-speed CAP: anyone falling faster is slowed down to it
                float maxFallSpeed = GlideFallSpeed / power;
                // Power 1 caps the fall at 3 per second and power 2 at 1.5; slower falls and
                // upward motion pass unchanged.
                if (v.y < -maxFallSpeed) v.y = -maxFallSpeed;
                gliding = true;
            }
            Velocity(vel) = v;
        }

        private void Update()
        {
            if (!IsOwner) return;
            float max = MaxFuel;
            bool alive = !data.dead && data.isPlaying;
            // only worth surfacing once fuel has actually been spent below max —
            // a full gauge reads as "not being used", which hides how much time is left
            DrawBar(max, alive && max > 0f && fuel < max - 0.01f);

            if (flying || gliding)
            {
                if (Time.time >= nextPuff)
                {
                    // Puffs come every 0.05 s while flying and every 0.12 s while gliding.
                    nextPuff = Time.time + (flying ? 0.05f : 0.12f);
                    Puff(flying);
                }
            }
            // Runs even when not flying, so puffs already placed finish dissolving.
            FadePuffs();
        }

        private void DrawBar(float max, bool show)
        {
            if (barBack == null)
            {
                barBack = Sprite("FlightBarBack", new Color(0f, 0f, 0f, 0.5f), 60);
                barFill = Sprite("FlightBarFill", new Color(0.85f, 0.95f, 1f), 61);
                barBack.sprite = barFill.sprite = WhiteSprite();
            }
            barBack.enabled = barFill.enabled = show;
            if (!show) return;
            // The white sprite is one unit wide, so localScale equals world size: the back is 1.2
            // by 0.14.
            var p = player.transform.position + Vector3.up * 1.7f;
            barBack.transform.position = p;
            barBack.transform.localScale = new Vector3(1.2f, 0.14f, 1f);
            float frac = max > 0f ? Mathf.Clamp01(fuel / max) : 0f;           // drains to empty, not the complement
            // At frac 0.5 the fill is 0.6 wide, centred 0.3 left of p, spanning p − 0.6 to p, so
            // its left edge stays on the back's left edge.
            barFill.transform.position = p + Vector3.left * (0.6f * (1f - frac)); // pivot the fill from its left edge
            barFill.transform.localScale = new Vector3(1.2f * frac, 0.1f, 1f);
            barFill.color = frac > 0f ? new Color(0.85f, 0.95f, 1f) : new Color(0.6f, 0.7f, 0.8f);
        }

        private void Puff(bool flying)
        {
            SpriteRenderer s;
            // Up to 12 renderers are created; after that they are reused in turn, so a new puff
            // may overwrite one still fading.
            if (puffs.Count < 12)
            {
                s = Sprite("Puff", Color.white, 55);
                s.sprite = ArtSprites.SoftCircle;
                puffs.Add(s);
            }
            else s = puffs[puffIndex = (puffIndex + 1) % puffs.Count];
            s.transform.position = player.transform.position + new Vector3(Random.Range(-0.3f, 0.3f), flying ? -0.9f : -0.4f, 0f);
            s.transform.localScale = Vector3.one * (flying ? 0.6f : 0.4f);
            s.color = new Color(0.9f, 0.97f, 1f, flying ? 0.7f : 0.4f);
        }

        private void FadePuffs()
        {
            foreach (var s in puffs)
            {
                var c = s.color;
                if (c.a <= 0f) continue;
                // A 0.7 flying puff vanishes in about 0.47 s and a 0.4 gliding one in about 0.27
                // s.
                c.a -= Time.deltaTime * 1.5f;
                s.color = c;
                s.transform.localScale += Vector3.one * Time.deltaTime;
                s.transform.position += Vector3.down * Time.deltaTime;
            }
        }

        /// <summary>
        /// The new GameObject has no parent, which is why OnDestroy must destroy each one itself.
        /// </summary>
        private SpriteRenderer Sprite(string name, Color c, int order)
        {
            var go = new GameObject(name);
            var s = go.AddComponent<SpriteRenderer>();
            s.color = c;
            s.sortingOrder = order;
            return s;
        }

        private static Sprite WhiteSprite()
        {
            if (white != null) return white;
            // A 4×4 texture at 4 pixels per unit gives a 1×1-unit sprite, cached statically for
            // every instance.
            var tex = new Texture2D(4, 4);
            var px = new Color[16];
            for (int i = 0; i < 16; i++) px[i] = Color.white;
            tex.SetPixels(px);
            tex.Apply();
            white = UnityEngine.Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4f);
            return white;
        }

        private void OnDestroy()
        {
            if (barBack != null) Destroy(barBack.gameObject);
            if (barFill != null) Destroy(barFill.gameObject);
            foreach (var s in puffs) if (s != null) Destroy(s.gameObject);
        }
    }

    // runs before PlayerVelocity.FixedUpdate applies gravity and moves the body
    [HarmonyPatch(typeof(PlayerVelocity), "FixedUpdate")]
    internal static class FlightPhysicsPatch
    {
        /// <summary>
        /// Runs before the game's own FixedUpdate, so the velocity PhysicsStep writes is what
        /// gravity and movement then use.
        /// </summary>
        private static void Prefix(PlayerVelocity __instance)
        {
            var f = __instance.GetComponent<AirFlight>();
            if (f != null) f.PhysicsStep(__instance);
        }
    }
}
