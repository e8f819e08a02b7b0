// Stand-in for the host game's own types (players, health, guns, bullets, blocking, cards),
// in the global namespace as the plugin names them. Each does the work the plugin relies on.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using InControl;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// A plain class here that the host creates. In the game, PlayerManager is a MonoBehaviour.
/// </summary>
public class PlayerManager
{
    public static PlayerManager instance;
    public List<Player> players = new List<Player>();
}

public class Player : MonoBehaviour
{
    public int playerID;
    public int teamID;
    public CharacterData data;
}

public class CharacterData : MonoBehaviour
{
    public Player player;
    public PhotonView view;
    public Block block;
    public HealthHandler healthHandler;
    public StunHandler stunHandler;
    public CharacterStatModifiers stats;
    public PlayerVelocity playerVel;
    public WeaponHandler weaponHandler;
    public GeneralInput input;
    public PlayerActions playerActions;
    public List<CardInfo> currentCards = new List<CardInfo>();
    public Vector3 aimDirection = new Vector3(1f, 0f, 0f);
    public float health = 100f, maxHealth = 100f;
    public bool dead, isStunned, isSilenced;
    private float stunTime;
    private LayerMask groundMask = LayerMask.GetMask("Default");

    internal float StunTime { get => stunTime; set => stunTime = value; }
}

public class PlayerActions
{
    /// <summary>Null for a keyboard player.</summary>
    public InputDevice Device;
    public readonly InputControl Block = new InputControl();
}

public class GeneralInput : MonoBehaviour
{
    public Vector3 aimDirection = new Vector3(1f, 0f, 0f);
    public bool shootIsPressed;
}

public abstract class Damagable : MonoBehaviour
{
    public abstract void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true);
}

public class HealthHandler : Damagable
{
    private CharacterData Data => GetComponent<CharacterData>();

    public override void CallTakeDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon = null, Player damagingPlayer = null, bool lethal = true) =>
        DoDamage(damage, position, damagingWeapon, damagingPlayer, lethal);

    /// <summary>Health falls by the damage's length; at 0 the player is dead.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DoDamage(Vector2 damage, Vector2 position, GameObject damagingWeapon, Player damagingPlayer, bool lethal)
    {
        var data = Data;
        if (data.dead) return;
        data.health -= damage.magnitude;
        if (data.health > 0f) return;
        data.health = 0f;
        data.dead = true;
    }

    public void Heal(float amount)
    {
        var data = Data;
        if (!data.dead) data.health = Mathf.Min(data.maxHealth, data.health + amount);
    }
}

public class StunHandler : MonoBehaviour
{
    private CharacterData Data => GetComponent<CharacterData>();

    public void AddStun(float seconds)
    {
        var data = Data;
        data.StunTime = Mathf.Max(data.StunTime, seconds);
        data.isStunned = data.StunTime > 0f;
    }

    private void Update()
    {
        var data = Data;
        if (!data.isStunned) return;
        data.StunTime -= Time.deltaTime;
        if (data.StunTime <= 0f) StopStun();
    }

    private void StopStun()
    {
        var data = Data;
        data.StunTime = 0f;
        data.isStunned = false;
    }
}

public class CharacterStatModifiers : MonoBehaviour
{
    /// <summary>On a card these are multipliers; on a player, the player's current values.</summary>
    public float movementSpeed = 1f, health = 1f;
    /// <summary>Share of movement taken away by slows; it wears off over time.</summary>
    public float slow;
    private float slowWearOff = 1f;

    public void RPCA_AddSlow(float slowAmount, bool isFastSlow)
    {
        slow = Mathf.Clamp01(Mathf.Max(slow, slowAmount));
        slowWearOff = isFastSlow ? 2f : 1f;
    }

    private void Update() => slow = Mathf.MoveTowards(slow, 0f, slowWearOff * Time.deltaTime);
}

/// <summary>The player's own motion: velocity moves it every fixed step and fades with drag.</summary>
public class PlayerVelocity : MonoBehaviour
{
    private const float Drag = 8f, BodyRadius = 0.5f;
    private Vector2 velocity;

    private void FixedUpdate()
    {
        Vector2 from = transform.position, step = velocity * Time.deltaTime;
        // The level stops a player: the move ends where the body meets a wall or a box.
        foreach (var hit in Physics2D.LinecastAll(from, from + step + step.normalized * BodyRadius))
            if (!hit.collider.isTrigger && hit.collider.GetComponentInParent<Player>() == null)
            {
                step = step.normalized * Mathf.Max(0f, hit.distance - BodyRadius);
                velocity = Vector2.zero;
                break;
            }
        transform.position += (Vector3)step;
        velocity *= Mathf.Exp(-Drag * Time.deltaTime);
    }
}

public class Block : MonoBehaviour
{
    public float cdMultiplier = 1f;
    public Action<BlockTrigger.BlockTriggerType> BlockAction;

    private void Update()
    {
        var data = GetComponent<CharacterData>();
        if (data != null && !data.dead && !data.isStunned && data.playerActions != null && data.playerActions.Block.WasPressed)
            BlockAction?.Invoke(BlockTrigger.BlockTriggerType.Default);
    }
}

public class BlockTrigger : MonoBehaviour
{
    public enum BlockTriggerType { Default }
}

public class Gravity : MonoBehaviour { }
public class GunAmmo : MonoBehaviour { }

public class ProjectilesToSpawn
{
    public GameObject objectToSpawn;
}

public class RayCastTrail : MonoBehaviour
{
    public LayerMask mask;
}

public class Gun : MonoBehaviour
{
    public const float BulletDamage = 25f, BulletSpeed = 40f;
    /// <summary>On a card, multipliers and additions; on a player, the gun's stats.</summary>
    public float damage = 1f, attackSpeed = 0.3f, attackSpeedMultiplier = 1f, projectileSpeed = 1f, knockback = 1f, slow;
    public int numberOfProjectiles = 1, bursts;
    public ProjectilesToSpawn[] projectiles = new ProjectilesToSpawn[0];

    internal void Shoot(Player owner, Vector2 dir)
    {
        for (int i = 0; i < Mathf.Max(1, numberOfProjectiles); i++)
        {
            var bullet = new GameObject("Bullet");
            bullet.transform.position = (Vector2)owner.transform.position + dir * 0.8f;
            bullet.AddComponent<ProjectileHit>().Setup(owner, BulletDamage * damage);
            float spread = (i - (numberOfProjectiles - 1) / 2f) * 5f * Mathf.Deg2Rad;
            var turned = new Vector2(dir.x * Mathf.Cos(spread) - dir.y * Mathf.Sin(spread), dir.x * Mathf.Sin(spread) + dir.y * Mathf.Cos(spread));
            bullet.AddComponent<MoveTransform>().velocity = turned * BulletSpeed * projectileSpeed;
        }
    }
}

public class WeaponHandler : MonoBehaviour
{
    public Gun gun;
    private CharacterData data;
    private float nextShot;

    private void Start() => data = GetComponent<CharacterData>();

    private void Update()
    {
        if (data != null && !data.dead && data.input != null && data.input.shootIsPressed) Attack();
    }

    /// <summary>Fires the gun when it is ready again.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Attack()
    {
        if (gun == null || Time.time < nextShot) return;
        nextShot = Time.time + gun.attackSpeed / Mathf.Max(0.01f, gun.attackSpeedMultiplier);
        Vector2 aim = data.input.aimDirection;
        gun.Shoot(data.player, aim.sqrMagnitude > 0.01f ? aim.normalized : Vector2.right);
    }
}

public class ProjectileHit : MonoBehaviour
{
    public Player ownPlayer;
    private float damage;
    private readonly List<Player> playersNotToHit = new List<Player>();

    internal void Setup(Player owner, float bulletDamage)
    {
        ownPlayer = owner;
        damage = bulletDamage;
        playersNotToHit.Add(owner);
    }

    public void RemoveOwnPlayerFromPlayersHit() => playersNotToHit.Remove(ownPlayer);

    /// <summary>A bullet moving from a to b hits the first living player on that path.</summary>
    internal bool Sweep(Vector2 a, Vector2 b)
    {
        foreach (var p in PlayerManager.instance.players)
        {
            if (p.data.dead || playersNotToHit.Contains(p)) continue;
            Vector2 ab = b - a, pos = p.transform.position;
            float t = Mathf.Clamp01(Vector2.Dot(pos - a, ab) / Mathf.Max(1e-6f, ab.sqrMagnitude));
            if (Vector2.Distance(pos, a + ab * t) > 0.5f * p.transform.localScale.x + 0.1f) continue;
            p.data.healthHandler.CallTakeDamage(ab.normalized * damage, pos, gameObject, ownPlayer);
            Destroy(gameObject);
            return true;
        }
        return false;
    }
}

/// <summary>Moves a bullet by its velocity each frame while enabled; it lapses after a while.</summary>
public class MoveTransform : MonoBehaviour
{
    private const float Lifetime = 5f;
    public Vector3 velocity;
    private float flown;

    private void Update()
    {
        Vector2 from = transform.position;
        transform.position += velocity * Time.deltaTime;
        flown += Time.deltaTime;
        var hit = GetComponent<ProjectileHit>();
        if (hit != null && hit.Sweep(from, transform.position)) return;
        if (flown >= Lifetime) Destroy(gameObject);
    }
}

/// <summary>A loose physics object in the level that shots and fists shove.</summary>
public class NetworkPhysicsObject : MonoBehaviour
{
    public float mass = 100f;
    private Vector2 velocity;

    public void BulletPush(Vector2 force, Vector2 localPoint, CharacterData crashingCharacter) => velocity += force / mass;

    private void FixedUpdate()
    {
        transform.position += (Vector3)(velocity * Time.deltaTime);
        velocity *= Mathf.Exp(-2f * Time.deltaTime);
    }
}

public class CardInfoStat
{
    public enum SimpleAmount { notAssigned }
    public bool positive;
    public string stat, amount;
    public SimpleAmount simepleAmount;
}

public class CardThemeColor
{
    public enum CardThemeColorType { DestructiveRed, FirepowerYellow, DefensiveBlue, TechWhite, EvilPurple, PoisonGreen, NatureBrown, ColdBlue, MagicPink }
}

public class CardInfo : MonoBehaviour
{
    public enum Rarity { Common, Uncommon, Rare }
    public string cardName;
    public bool allowMultiple = true;
    public Rarity rarity;
    public CardInfoStat[] cardStats = new CardInfoStat[0];
    public GameObject cardArt;
}

/// <summary>Every card the game knows, in the order they were built.</summary>
public static class CardChoice
{
    /// <summary>
    /// A static list in this stub. In the game, the cards are an array on CardChoice.instance.
    /// </summary>
    public static readonly List<CardInfo> cards = new List<CardInfo>();
}

/// <summary>Applies a picked card's stat changes to a player, or takes them back.</summary>
public class ApplyCardStats : MonoBehaviour
{
    internal void Apply(Player player, bool revert)
    {
        var card = GetComponent<CharacterStatModifiers>();
        var data = player.data;
        data.maxHealth *= Factor(card.health, revert);
        data.health *= Factor(card.health, revert);
        data.stats.movementSpeed *= Factor(card.movementSpeed, revert);
        if (data.weaponHandler.gun != null) data.weaponHandler.gun.damage *= Factor(GetComponent<Gun>().damage, revert);
        data.block.cdMultiplier *= Factor(GetComponent<Block>().cdMultiplier, revert);
    }

    private static float Factor(float multiplier, bool revert) => multiplier <= 0f ? 1f : revert ? 1f / multiplier : multiplier;
}
