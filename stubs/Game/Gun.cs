// Stand-in for the game's gun, ammo and bullets (global namespace): a gun that fires bullets at
// its fire delay while it has rounds, reloads an empty magazine, and bullets that fly straight,
// bounce off map pieces while they have reflects left, and hit players or walls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Gun : MonoBehaviour
{
    internal const float BulletDamage = 55f;
    internal const float BulletSpeed = 40f;

    public Action<GameObject> ShootPojectileAction;
    public bool isReloading;
    /// <summary>On a player's gun the fire delay in seconds; on a card's, its multiplier.</summary>
    public float attackSpeed = 1f;
    public float damage = 1f;
    public float dmgMOnBounce = 1f;
    public float projectileSpeed = 1f;
    public float spread;
    /// <summary>On a player's gun the bullets per shot; on a card's, the bullets it adds.</summary>
    public int numberOfProjectiles;
    public int reflects;
    internal Player player;
    private float lastShot = -100f;

    internal void ResetStats()
    {
        attackSpeed = 0.3f;
        damage = 1f;
        dmgMOnBounce = 1f;
        projectileSpeed = 1f;
        spread = 0f;
        numberOfProjectiles = 1;
        reflects = 0;
    }

    /// <summary>Fires one round toward aim if the fire delay has passed and a round is loaded.</summary>
    internal void Attack(Vector2 aim)
    {
        GunAmmo ammo = GetComponentInChildren<GunAmmo>();
        if (Time.time - lastShot < attackSpeed || isReloading || !ammo.TakeRound()) return;
        lastShot = Time.time;
        if (aim.sqrMagnitude < 0.01f) aim = Vector2.right;
        aim = aim.normalized;
        for (int i = 0; i < numberOfProjectiles; i++)
        {
            float angle = (i - (numberOfProjectiles - 1) / 2f) * spread * 60f * Mathf.Deg2Rad;
            var dir = new Vector2(aim.x * Mathf.Cos(angle) - aim.y * Mathf.Sin(angle), aim.x * Mathf.Sin(angle) + aim.y * Mathf.Cos(angle));
            var bullet = new GameObject("Bullet");
            bullet.transform.position = (Vector2)player.transform.position + dir * 0.8f;
            var hit = bullet.AddComponent<ProjectileHit>();
            hit.ownPlayer = player;
            hit.weapon = gameObject;
            hit.damage = BulletDamage * damage;
            hit.velocity = dir * (BulletSpeed * projectileSpeed);
            if (reflects > 0)
            {
                var reflect = bullet.AddComponent<RayHitReflect>();
                reflect.reflects = reflects;
                reflect.dmgMOnBounce = dmgMOnBounce;
            }
            ShootPojectileAction?.Invoke(bullet);
        }
    }
}

public class GunAmmo : MonoBehaviour
{
    /// <summary>
    /// The magazine size is a fixed constant here, while the game's GunAmmo keeps it in a public
    /// maxAmmo field that cards change.
    /// </summary>
    internal const int MaxAmmo = 3;
    internal const float ReloadTime = 2f;

    public float reloadTimeMultiplier = 1f;
    private int currentAmmo = MaxAmmo;
    private float reloadDoneAt;

    internal int Ammo => currentAmmo;

    internal bool TakeRound()
    {
        if (currentAmmo <= 0) return false;
        currentAmmo--;
        if (currentAmmo == 0)
        {
            GetComponentInParent<Gun>().isReloading = true;
            reloadDoneAt = Time.time + ReloadTime * reloadTimeMultiplier;
        }
        return true;
    }

    private void Update()
    {
        if (GetComponentInParent<Gun>().isReloading && Time.time >= reloadDoneAt) ReloadAmmo(false);
    }

    /// <summary>
    /// playSound is ignored and no sound plays here, whereas the game's ReloadAmmo plays its reload
    /// sound when it is true.
    /// </summary>
    public void ReloadAmmo(bool playSound = true)
    {
        currentAmmo = MaxAmmo;
        GetComponentInParent<Gun>().isReloading = false;
    }
}

public class HitInfo
{
    public Vector2 point;
    public Vector2 normal;
    public Transform transform;
}

/// <summary>A bullet: flies each frame, checks the path for players and map pieces, and hits.</summary>
public class ProjectileHit : MonoBehaviour
{
    internal const float Lifetime = 3f;
    internal const float PlayerRadius = 0.6f;

    public Player ownPlayer;
    public float damage;
    public float dealDamageMultiplierr = 1f;
    internal GameObject weapon;
    internal Vector2 velocity;
    private readonly List<Action<HitInfo>> hitActions = new List<Action<HitInfo>>();
    private float age;
    private bool bounced;

    public void AddHitActionWithData(Action<HitInfo> action) => hitActions.Add(action);

    private void Update()
    {
        age += Time.deltaTime;
        if (age > Lifetime)
        {
            Destroy(gameObject);
            return;
        }
        Vector2 from = transform.position;
        Vector2 to = from + velocity * Time.deltaTime;
        int steps = Mathf.Max(1, Mathf.RoundToInt(Vector2.Distance(from, to) / 0.1f));
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
            Player target = PlayerManager.instance.players.FirstOrDefault(pl => !pl.data.dead
                && (pl != ownPlayer || bounced) && Vector2.Distance(pl.transform.position, p) <= PlayerRadius);
            if (target != null)
            {
                transform.position = p;
                Hit(new HitInfo { point = p, normal = -velocity.normalized, transform = target.transform });
                return;
            }
            Collider2D wall = Physics2D.OverlapPointAll(p).FirstOrDefault(c => !c.isTrigger && c.GetComponentInParent<ProjectileHit>() == null);
            if (wall != null)
            {
                transform.position = p;
                var info = new HitInfo { point = p, normal = Normal(wall.bounds, p), transform = wall.transform };
                RayHitReflect reflect = GetComponent<RayHitReflect>();
                if (reflect != null && reflect.reflects > 0)
                {
                    reflect.Bounce(info);
                    bounced = true;
                    velocity = velocity - info.normal * (2f * (velocity.x * info.normal.x + velocity.y * info.normal.y));
                    damage *= reflect.dmgMOnBounce;
                    transform.position = p + info.normal * 0.15f;
                    return;
                }
                Hit(info);
                return;
            }
        }
        transform.position = to;
    }

    private static Vector2 Normal(Bounds b, Vector2 p)
    {
        float left = p.x - b.min.x, right = b.max.x - p.x, bottom = p.y - b.min.y, top = b.max.y - p.y;
        float m = Mathf.Min(Mathf.Min(left, right), Mathf.Min(bottom, top));
        return m == top ? Vector2.up : m == bottom ? Vector2.down : m == left ? new Vector2(-1f, 0f) : Vector2.right;
    }

    /// <summary>The bullet's end: run the hit actions, damage a player (or be blocked), vanish.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hit(HitInfo hit, bool forceCall = false)
    {
        foreach (Action<HitInfo> action in hitActions.ToArray()) action(hit);
        Player target = hit.transform != null ? hit.transform.GetComponentInParent<Player>() : null;
        if (target != null && !target.data.dead)
        {
            Vector2 forward = velocity.normalized;
            if (target.data.block.IsBlocking)
            {
                Console.WriteLine($"[Game] player {target.playerID + 1} blocked a bullet");
                target.data.block.BlockProjectileAction?.Invoke(gameObject, forward, hit.point);
            }
            else
            {
                target.data.healthHandler.CallTakeDamage(forward * (damage * dealDamageMultiplierr), hit.point, weapon, ownPlayer);
            }
        }
        Destroy(gameObject);
    }
}

public class RayHitReflect : MonoBehaviour
{
    public Action<HitInfo> reflectAction;
    internal int reflects;
    internal float dmgMOnBounce = 1f;

    internal void Bounce(HitInfo hit)
    {
        reflects--;
        DoHitEffect(hit);
        reflectAction?.Invoke(hit);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoHitEffect(HitInfo hit)
    {
    }
}
