// Stand-in for the game's player classes (global namespace): a body that walks, jumps, falls
// under gravity and lands on map pieces, reads its input each frame, shoots, blocks, takes
// damage, dies and is revived. Only the members the plugin touches are public.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using InControl;
using Photon.Pun;
using UnityEngine;

public class Player : MonoBehaviour
{
    internal const float HalfHeight = 0.5f;
    internal const float BaseSpeed = 10f;

    public CharacterData data;
    public int playerID;
    public int teamID;

    /// <summary>Acts on this frame's input: walk, jump, shoot, block.</summary>
    private void Update()
    {
        if (data.dead || !data.isPlaying || data.stunHandler.IsStunned) return;
        GeneralInput input = data.input;
        Vector2 v = data.playerVel.Velocity;
        v.x = input.direction.x * BaseSpeed * data.stats.movementSpeed;
        data.playerVel.Velocity = v;
        if (input.jumpWasPressed) GetComponent<PlayerJump>().Jump();
        if (input.shootIsPressed) data.weaponHandler.gun.Attack(input.aimDirection);
        if (input.shieldWasPressed) data.block.TryBlock();
    }
}

public class PlayerActions : PlayerActionSet
{
}

public class CharacterData : MonoBehaviour
{
    public Player player;
    public Block block;
    public CharacterStatModifiers stats;
    public HealthHandler healthHandler;
    public GeneralInput input;
    public PlayerVelocity playerVel;
    public StunHandler stunHandler;
    public WeaponHandler weaponHandler;
    public PhotonView view;
    public PlayerActions playerActions = new PlayerActions();
    public System.Collections.Generic.List<CardInfo> currentCards = new System.Collections.Generic.List<CardInfo>();
    public Player lastSourceOfDamage;
    public float health = 100f;
    public float maxHealth = 100f;
    public bool dead;
    public bool isGrounded;
    public bool isPlaying;
    public bool isWallGrab;
    public int jumps = 1;
    public int currentJumps = 1;
    internal int remainingRespawns;
}

public class HealthHandler : MonoBehaviour
{
    private CharacterData data;

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    /// <summary>
    /// CallTakeDamage calls DoDamage directly on this machine. The game's HealthHandler instead
    /// sends the damage to every client through the player's PhotonView before applying it.
    /// </summary>
    public void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true)
    {
        DoDamage(damage, position, Color.white, damagingWeapon, damagingPlayer, lethal);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoDamage(Vector2 damage, Vector2 position, Color blinkColor, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true)
    {
        if (data.dead) return;
        if (damagingPlayer != null) data.lastSourceOfDamage = damagingPlayer;
        data.health -= damage.magnitude;
        Console.WriteLine($"[Game] player {data.player.playerID + 1} takes {damage.magnitude:0.#} damage"
            + (damagingPlayer != null ? $" from player {damagingPlayer.playerID + 1}" : "") + $", health {Mathf.Max(0f, data.health):0.#}");
        bool self = damagingPlayer == data.player;
        data.stats.WasDealtDamageAction?.Invoke(damage, self);
        if (damagingPlayer != null) damagingPlayer.data.stats.DealtDamageAction?.Invoke(damage, self);
        if (data.health <= 0f)
        {
            if (lethal) Die();
            else data.health = 1f;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Heal(float healAmount)
    {
        data.health = Mathf.Min(data.maxHealth, data.health + healAmount);
    }

    /// <summary>Dies, or spends an extra life and stands up again.</summary>
    internal void Die()
    {
        if (data.dead) return;
        if (data.remainingRespawns > 0)
        {
            data.remainingRespawns--;
            data.health = data.maxHealth;
            Console.WriteLine($"[Game] player {data.player.playerID + 1} used an extra life");
            return;
        }
        data.health = 0f;
        data.dead = true;
        data.isPlaying = false;
        PlayerManager.instance.Died(data.player);
    }

    internal void Revive()
    {
        data.dead = false;
        data.health = data.maxHealth;
        data.isPlaying = true;
        data.remainingRespawns = data.stats.respawns;
        data.playerVel.Velocity = Vector2.zero;
    }
}

public class CharacterStatModifiers : MonoBehaviour
{
    public Action<Vector2, bool> DealtDamageAction;
    public Action<Vector2, bool> WasDealtDamageAction;
    public float movementSpeed = 1f;
    public float health = 1f;
    public float gravity = 1f;
    public int numberOfJumps;
    public int respawns;

    /// <summary>Back to base stats, as between games. Jumps and gravity force are left as they are.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetStats()
    {
        movementSpeed = 1f;
        health = 1f;
        gravity = 1f;
        numberOfJumps = 0;
        respawns = 0;
        var data = GetComponent<CharacterData>();
        if (data == null) return;
        data.maxHealth = 100f;
        data.health = 100f;
        data.currentCards.Clear();
        data.weaponHandler.gun.ResetStats();
        data.block.cdMultiplier = 1f;
    }
}

public class Gravity : MonoBehaviour
{
    internal const float BaseForce = 30f;

    public float gravityForce = BaseForce;

    /// <summary>The body's first frame; the force it starts with is the field's value.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }
}

public class PlayerVelocity : MonoBehaviour
{
    internal const float OutOfBounds = -40f;

    private Vector2 velocity;
    private bool simulated;
    private CharacterData data;

    internal Vector2 Velocity { get => velocity; set => velocity = value; }

    private void Awake()
    {
        data = GetComponent<CharacterData>();
    }

    /// <summary>Gravity, movement, landing on map pieces and falling out of the map.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FixedUpdate()
    {
        simulated = data.isPlaying && !data.dead;
        if (!simulated) return;
        float dt = Time.fixedDeltaTime;
        velocity.y -= GetComponent<Gravity>().gravityForce * dt;
        Vector3 pos = transform.position;
        Vector3 next = pos + (Vector3)(velocity * dt);
        bool grounded = false;
        foreach (Collider2D c in Physics2D.OverlapCircleAll(next, 2f + velocity.magnitude * dt))
        {
            if (c.isTrigger || (c.attachedRigidbody != null && c.attachedRigidbody.bodyType == RigidbodyType2D.Dynamic)) continue;
            Bounds b = c.bounds;
            bool over = next.x >= b.min.x - 0.3f && next.x <= b.max.x + 0.3f;
            if (over && velocity.y <= 0f && pos.y - Player.HalfHeight >= b.max.y - 0.1f && next.y - Player.HalfHeight <= b.max.y)
            {
                next.y = b.max.y + Player.HalfHeight;
                velocity.y = 0f;
                grounded = true;
            }
        }
        transform.position = next;
        data.isGrounded = grounded;
        if (grounded) data.currentJumps = data.jumps;
        if (next.y < OutOfBounds)
        {
            Console.WriteLine($"[Game] player {data.player.playerID + 1} fell out of the map");
            data.healthHandler.Die();
        }
    }
}

public class PlayerJump : MonoBehaviour
{
    internal const float JumpSpeed = 18f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Jump()
    {
        var data = GetComponent<CharacterData>();
        if (data.currentJumps <= 0) return;
        data.currentJumps--;
        Vector2 v = data.playerVel.Velocity;
        v.y = JumpSpeed;
        data.playerVel.Velocity = v;
        data.isGrounded = false;
    }
}

/// <summary>The player's controls: the host sets what is held and tapped; Update turns them into
/// the fields the game reads this frame.</summary>
public class GeneralInput : MonoBehaviour
{
    public Vector3 direction;
    public Vector3 aimDirection;
    public bool jumpWasPressed;
    public bool jumpIsPressed;
    public bool shootWasPressed;
    public bool shootIsPressed;
    public bool shootWasReleased;
    public bool shieldWasPressed;

    internal float move;
    internal Vector3 aimPoint = new Vector3(1000f, 0f, 0f);
    internal bool holdJump;
    internal bool holdShoot;
    internal bool tapJump;
    internal bool tapShoot;
    internal bool tapBlock;
    private bool wasJump;
    private bool wasShoot;

    /// <summary>
    /// Update builds the frame's input fields from the move, aim and button values that the host
    /// sets. The game's GeneralInput reads them from the player's action set and device.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        direction = new Vector3(move, 0f, 0f);
        aimDirection = ((Vector2)(aimPoint - transform.position)).normalized;
        bool jump = holdJump || tapJump;
        bool shoot = holdShoot || tapShoot;
        jumpWasPressed = jump && !wasJump;
        jumpIsPressed = jump;
        shootWasPressed = shoot && !wasShoot;
        shootIsPressed = shoot;
        shootWasReleased = !shoot && wasShoot;
        shieldWasPressed = tapBlock;
        wasJump = jump;
        wasShoot = shoot;
        tapJump = tapShoot = tapBlock = false;
    }
}

public class StunHandler : MonoBehaviour
{
    private float stunnedUntil;

    internal bool IsStunned => Time.time < stunnedUntil;

    public void AddStun(float f)
    {
        stunnedUntil = Mathf.Max(stunnedUntil, Time.time + f);
        Console.WriteLine($"[Game] player {GetComponent<Player>().playerID + 1} stunned for {f:0.00} s");
    }
}

public class WeaponHandler : MonoBehaviour
{
    public Gun gun;
}

public class BlockTrigger : MonoBehaviour
{
    public enum BlockTriggerType
    {
        Default
    }
}

public class Block : MonoBehaviour
{
    internal const float BaseCooldown = 4f;
    internal const float BlockWindow = 0.3f;

    public Action<BlockTrigger.BlockTriggerType> BlockAction;
    public Action<GameObject, Vector3, Vector3> BlockProjectileAction;
    public float cdMultiplier = 1f;
    public float sinceBlock = 10f;
    internal float counter = 10f;

    internal float Cooldown => BaseCooldown * cdMultiplier;

    internal bool IsBlocking => sinceBlock < BlockWindow;

    private void Update()
    {
        sinceBlock += Time.deltaTime;
        counter += Time.deltaTime;
    }

    /// <summary>Blocks if the cooldown has run out.</summary>
    internal void TryBlock()
    {
        if (counter < Cooldown) return;
        counter = 0f;
        sinceBlock = 0f;
        BlockAction?.Invoke(BlockTrigger.BlockTriggerType.Default);
    }

    public void ResetCD(bool soundPlay)
    {
        counter = Cooldown;
    }
}
