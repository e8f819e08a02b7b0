/*
 * Turns a player into the owner of a companion figure with up to four cooldown-gated ability
 * slots, a block-triggered move, light jabs and barrages. On the owning client only, Update polls
 * the D-pad or the configured keys, checks stun, silence, cooldown and the slot's CanUse, then
 * calls the ability delegate with the current aim. Hits are resolved locally against enemies
 * inside an arc, while damage, pushes, heals and visual effects are sent through StandNet. PlayFx
 * sets the lunge fields that LateUpdate reads on every client to place the body and spawn fading
 * fist sprites. Every half second the component checks that the owner still holds the card and
 * destroys itself if not; OnDestroy unhooks the block handler and destroys every visual it
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnboundLib;
using UnboundLib.GameModes;
using UnboundLib.Cards;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Base class for every Stand. A Stand file drops one of these onto the player that owns
    /// its card: it appears as a second body next to the player, with four ability slots on
    /// the in-game D-pad. Subclasses implement CardTitle, Look, OnBlockMove() and DefineAbilities().
    /// Each client runs abilities on its own player and syncs through StandNet.
    /// </summary>
    public abstract class Stand : MonoBehaviour
    {
        /// <summary>
        /// Effect codes passed to PlayFx. Any value at or above FxCast plays the cast lunge and is
        /// then handed to OnFx, so subclasses can use higher codes for their own effects. Values
        /// below FxJab skip the lunge and go only to OnFx.
        /// </summary>
        public const int FxJab = -1, FxBarrage = 0, FxPunch = 1, FxCast = 2;

        /// <summary>
        /// Set in Awake from the same GameObject. If it is null, Update destroys the component.
        /// </summary>
        protected Player player;
        /// <summary>
        /// Filled by DefineAbilities during Awake. List index is the slot number, and only the
        /// first Slots entries are ever polled or shown.
        /// </summary>
        private readonly List<Ability> abilities = new List<Ability>();
        public const int Slots = 4;

        /// <summary>Keeps the Stand even when its owner no longer holds the card.</summary>
        public bool keepWithoutCard;

        /// <summary>
        /// Seconds between card-ownership checks in Update.
        /// </summary>
        private const float CheckInterval = 0.5f;
        /// <summary>
        /// For this long after Awake, a missing card does not remove the Stand.
        /// </summary>
        private const float GracePeriod = 2f;
        /// <summary>Length of a punch lunge.</summary>
        private const float PunchLength = 0.25f;

        /// <summary>
        /// Earliest Time.time at which OnBlock may run the block move again.
        /// </summary>
        private float nextBlockMove;
        private float nextCheck;
        private float graceUntil;
        /// <summary>
        /// This component's position among all Stand components on the player. Recomputed at each
        /// check and used to pick the idle anchor.
        /// </summary>
        private int standIndex;

        /// <summary>
        /// Throttle timestamps for barrage fist sprites, cry text, punch sounds and the ambient
        /// menacing burst. PlayFx resets the first three when a lunge starts.
        /// </summary>
        private float nextFist, nextCry, nextPunchSound, nextMenacing;

        /// <summary>Root object of the Stand's visuals.</summary>
        protected Transform root;
        /// <summary>
        /// Created in Build. The cooldown label stays null if its creation throws.
        /// </summary>
        private SpriteRenderer standSr;
        private TextMeshPro cooldownLabel;
        /// <summary>
        /// Tell shows at most one message per 0.4 s.
        /// </summary>
        private float nextTell;

        // ---------------------------------------------------------------- subclass API

        public abstract string CardTitle { get; }
        /// <summary>
        /// Text popped on punches and during barrages; the finisher adds "!!".
        /// </summary>
        public virtual string Cry => "ORA";
        public abstract StandLook Look { get; }
        /// <summary>
        /// Barrage tick count and spacing. With the defaults, 10 × 0.06 = 0.6 s of hits, and the
        /// lunge lasts 0.7 s.
        /// </summary>
        public virtual int BarrageHits => 10;
        public virtual float HitInterval => 0.06f;

        /// <summary>Runs when the owner blocks. dir = aim direction at the moment you block.</summary>
        protected abstract void OnBlockMove(Vector2 dir);

        /// <summary>Declare your ability slots with <see cref="AddAbility"/>.</summary>
        protected abstract void DefineAbilities();

        /// <summary>
        /// Call order sets slot order. A null canUse means the slot is always usable. inStoppedTime
        /// lets the slot fire while TimeStop has the owner frozen.
        /// </summary>
        protected void AddAbility(string name, float cooldown, Action<Vector2> use, Func<bool> canUse = null, bool inStoppedTime = false)
        {
            // Duration starts at 1 and ReadyAt at 0, so every slot is ready at once, and
            // CooldownFraction has a denominator before the first use.
            abilities.Add(new Ability
            {
                Name = name,
                Cooldown = cooldown,
                Use = use,
                CanUse = canUse,
                InStoppedTime = inStoppedTime,
            });
        }

        /// <summary>Sprite of the stand's fist strike.</summary>
        protected virtual Sprite StrikeSprite => StandSprites.Fist();

        /// <summary>Extra animation for casts and custom effects. Default does nothing.</summary>
        protected virtual void OnFx(int fx, Vector2 dir, Vector2 at) { }

        /// <summary>Light attack timing and shape.</summary>
        private const float JabInterval = 0.35f;
        /// <summary>
        /// Base reach in world units, before SizeScale, RangeMult and gun-speed scaling.
        /// </summary>
        private const float JabReach = 3f;
        /// <summary>
        /// Maximum angle between aim and target, in degrees, so the cone is 100° wide.
        /// </summary>
        private const float JabArc = 50f;
        /// <summary>
        /// Base knockback, scaled by the gun's knockback clamped to 0.3–3.
        /// </summary>
        private const float JabPush = 14f;
        /// <summary>Whether the owner's gun is holstered while the Stand is out.</summary>
        public virtual bool HolstersGun => true;
        /// <summary>
        /// Damage of the first punch of a jab; each extra punch deals half.
        /// </summary>
        protected virtual float JabDamage => 18f;
        /// <summary>
        /// Minimum gap between barrage extensions while Block is held.
        /// </summary>
        private const float BarragePulse = 0.25f;
        /// <summary>Seconds during which holding Block keeps extending a barrage. Zero disables
        /// the extension.</summary>
        protected virtual float BarrageHoldMax => 0f;
        /// <summary>Runs every frame while a barrage animation plays.</summary>
        protected virtual void WhileBarraging(Vector2 dir) { }
        /// <summary>Base seconds between light attacks, scaled by fire rate.</summary>
        private const float BaseFireInterval = 0.3f;
        /// <summary>Cap on punches per jab.</summary>
        private const int MaxJabHits = 6;

        /// <summary>
        /// Earliest time Jab may fire again.
        /// </summary>
        private float nextJab;
        /// <summary>Shove strength per point of damage when fists push networked physics objects.</summary>
        private const float ObjectPushPerDamage = 150f;

        public Player Owner => player;
        /// <summary>
        /// Caps at Slots even if a subclass adds more abilities.
        /// </summary>
        public int AbilityCount => Mathf.Min(abilities.Count, Slots);

        /// <summary>
        /// i must be a valid index below AbilityCount.
        /// </summary>
        public string AbilityName(int i) => abilities[i].Name;

        /// <summary>
        /// Zero once the slot is ready.
        /// </summary>
        public float CooldownLeft(int i) => Mathf.Max(0f, abilities[i].ReadyAt - Time.time);
        /// <summary>
        /// Remaining over the last scaled duration: 2 s left of an 8 s cooldown gives 0.25. The
        /// 0.01 floor avoids dividing by zero.
        /// </summary>
        public float CooldownFraction(int i) => Mathf.Clamp01(CooldownLeft(i) / Mathf.Max(0.01f, abilities[i].Duration));

        /// <summary>Block button description from the stand's card stats ("-50% incoming damage").</summary>
        public string BlockName
        {
            // Looks up the registry entry by CardTitle and returns the amount text of the first
            // stat named "Block". It falls back when there is no entry, card, stats or match.
            get
            {
                var entry = StandRegistry.Find(CardTitle);
                if (entry != null && entry.Card != null && entry.Card.cardStats != null)
                {
                    foreach (var stat in entry.Card.cardStats)
                        if (stat != null && stat.stat == "Block") return stat.amount;
                }
                return "Stand attack";
            }
        }

        // ---------------------------------------------------------------- lifecycle

        protected virtual void Awake()
        {
            // DefineAbilities runs last here, so the slot list exists before Start and the first
            // Update. The first menacing burst comes 2–5 s in.
            player = GetComponent<Player>();
            graceUntil = Time.time + GracePeriod;
            nextMenacing = Time.time + UnityEngine.Random.Range(2f, 5f);
            DefineAbilities();
        }

        protected virtual void Start()
        {
            // Removed again in OnDestroy so a destroyed Stand no longer reacts to blocks.
            if (player != null && player.data.block != null)
                player.data.block.BlockAction += OnBlock;
            if (player != null && HolstersGun) GunHolster.Holster(player);
            // Only the owning client gets the hint.
            if (IsLocal) StandHud.ShowHint(this);
            if (player != null) MenacingFx.Burst(player.transform.position, 3);
        }

        protected virtual void OnDestroy()
        {
            // Also checks player.data, since OnDestroy can run after parts of the player are gone.
            if (player != null && player.data != null && player.data.block != null)
                player.data.block.BlockAction -= OnBlock;
            // Fist sprites are created without a parent, so destroying root would not remove them.
            foreach (var fist in fists)
                if (fist.sr != null) Destroy(fist.sr.gameObject);
            fists.Clear();
            // root holds the body sprite and the cooldown label.
            if (root != null) Destroy(root.gameObject);
        }

        /// <summary>
        /// Exact match on cardName. A null player or null card list counts as not holding it.
        /// </summary>
        public static bool HasCard(Player p, string title)
        {
            var cards = p != null ? p.data.currentCards : null;
            if (cards == null) return false;
            foreach (var c in cards)
                if (c != null && c.cardName == title) return true;
            return false;
        }

        /// <summary>
        /// True only on the client whose network view owns the player.
        /// </summary>
        protected bool IsLocal => player != null && player.data.view.IsMine;

        // ---------------------------------------------------------------- control

        private void OnBlock(BlockTrigger.BlockTriggerType trigger)
        {
            // Ignores every block trigger type except Default.
            if (trigger != BlockTrigger.BlockTriggerType.Default) return;
            if (player == null || player.data.dead || !IsLocal) return;
            if (Time.time < nextBlockMove || StandSilence.IsSilenced(player)) return;
            // Cooldown scales with the owner's stats: 1.2 s × 0.5 = 0.6 s.
            nextBlockMove = Time.time + BlockMoveCooldown * StandStats.CooldownMult(player);
            OnBlockMove(AimDir());
        }

        protected virtual float BlockMoveCooldown => 1.2f;

        protected virtual void Update()
        {
            // A Stand without a Player on its GameObject removes itself.
            if (player == null) { Destroy(this); return; }

            if (Time.time >= nextCheck)
            {
                nextCheck = Time.time + CheckInterval;
                // Skipped entirely when keepWithoutCard is set. Otherwise removal waits until the
                // grace period has passed.
                if (!keepWithoutCard && Time.time >= graceUntil && !HasCard(player, CardTitle))
                {
                    Debug.Log($"[JoJo] {CardTitle} card gone, removing the Stand");
                    Destroy(this);
                    return;
                }
                // Refreshed with each check, so removing another Stand shifts this one's idle
                // anchor.
                standIndex = Array.IndexOf(player.GetComponents<Stand>(), this);
            }

            // Input and cooldowns run only on the owner's client; other clients just animate from
            // PlayFx.
            if (!IsLocal || player.data.dead) return;

            bool inTimeStop = TimeStop.IsFrozen(player);
            // Being frozen in stopped time counts as stunned.
            bool stunned = inTimeStop || player.data.isStunned;

            for (int i = 0; i < AbilityCount; i++)
            {
                var ab = abilities[i];
                if (!SlotPressed(i)) continue;
                // While frozen, only slots declared with inStoppedTime fire. An ordinary stun
                // blocks every slot.
                if (stunned && !(inTimeStop && ab.InStoppedTime)) continue;
                if (StandSilence.IsSilenced(player)) { Tell("Stand disc stolen!"); continue; }
                // Seconds are rounded up, so 3.2 s left reads "4s".
                if (Time.time < ab.ReadyAt) { Tell($"{ab.Name}: {Mathf.CeilToInt(ab.ReadyAt - Time.time)}s"); continue; }
                if (ab.CanUse != null && !ab.CanUse()) { Tell($"{ab.Name}: no target"); continue; }

                // The scaled length is stored so CooldownFraction measures against what was
                // actually applied. The cooldown starts before Use runs.
                ab.Duration = ab.Cooldown * StandStats.CooldownMult(player);
                ab.ReadyAt = Time.time + ab.Duration;
                // Several slots pressed in the same frame each fire in slot order.
                ab.Use(AimDir());
            }
        }

        private void Tell(string text)
        {
            if (Time.time < nextTell) return;
            nextTell = Time.time + 0.4f;
            // Drawn 2 units above the player in a pale grey.
            PopText.Spawn(text, Pos + Vector2.up * 2f, new Color(0.8f, 0.8f, 0.85f), 4f, 0.9f, Vector3.up * 0.5f);
        }

        /// <summary>
        /// Slot 0 is down, 1 left, 2 right, and any other slot up.
        /// </summary>
        private bool SlotPressed(int slot)
        {
            var actions = player.data.playerActions;
            if (actions != null && actions.Device != null)
            {
                var d = actions.Device;
                switch (slot)
                {
                    case 0: return d.DPadDown.WasPressed;
                    case 1: return d.DPadLeft.WasPressed;
                    case 2: return d.DPadRight.WasPressed;
                    default: return d.DPadUp.WasPressed;
                }
            }
            // no in-game device → the configured keys
            return Input.GetKeyDown(StandConfig.Key(slot));
        }

        /// <summary>
        /// Ready slots show only their key label; cooling slots show the label and whole seconds
        /// left in grey, separated by two spaces. Returns null when nothing is cooling, which hides
        /// the label.
        /// </summary>
        private string CooldownText()
        {
            bool any = false;
            string text = "";
            for (int i = 0; i < AbilityCount; i++)
            {
                float left = CooldownLeft(i);
                if (i > 0) text += "  ";
                if (left <= 0f) { text += StandConfig.KeyLabel(i); continue; }
                any = true;
                text += $"<color=#8a86a0>{StandConfig.KeyLabel(i)} {Mathf.CeilToInt(left)}</color>";
            }
            return any ? text : null;
        }

        // ---------------------------------------------------------------- helpers

        protected Vector2 AimDir()
        {
            // Prefers the raw local input aim when its length exceeds 0.1, then the replicated
            // aim, then right if both are near zero. The result is always normalized.
            Vector2 d = player.data.aimDirection;
            if (IsLocal && player.data.input != null && ((Vector2)player.data.input.aimDirection).sqrMagnitude > 0.01f)
                d = player.data.input.aimDirection;
            if (d.sqrMagnitude < 0.01f) d = Vector2.right;
            return d.normalized;
        }

        /// <summary>Outgoing damage multiplier: the gun's damage (at least 0.2) times the
        /// Stand's damage bonus.</summary>
        protected float DamageStat
        {
            get
            {
                var gun = player.data.weaponHandler != null ? player.data.weaponHandler.gun : null;
                // Gun damage is floored at 0.2; with no gun the base is 1. A gun at 0.1 damage
                // with a 1.5 stand multiplier gives 0.3.
                return (gun != null ? Mathf.Max(0.2f, gun.damage) : 1f) * StandStats.DamageMult(player);
            }
        }

        /// <summary>Stand scale follows the player's size, clamped to 0.7–2.5 and softened toward 1.</summary>
        protected float SizeScale => Mathf.Lerp(1f, Mathf.Clamp(transform.localScale.y, 0.7f, 2.5f), 0.6f);

        /// <summary>Base range scaled with the body it belongs to.</summary>
        protected float Reach(float r) => r * SizeScale * StandStats.RangeMult(player);

        /// <summary>
        /// Lazy sequence of living players on other teams. Callers copy it into a list before
        /// dealing hits.
        /// </summary>
        protected IEnumerable<Player> Enemies()
        {
            foreach (Player p in PlayerManager.instance.players)
                if (p != player && p.teamID != player.teamID && !p.data.dead) yield return p;
        }

        /// <summary>
        /// Same team and alive; the owner is included only when includeSelf is true.
        /// </summary>
        protected IEnumerable<Player> Allies(bool includeSelf)
        {
            foreach (Player p in PlayerManager.instance.players)
                if (p.teamID == player.teamID && !p.data.dead && (includeSelf || p != player)) yield return p;
        }

        /// <summary>
        /// Range is the scaled reach plus 0.4 × the target's x scale: reach 3 at scale 1 against a
        /// size-1 target gives 3.4. Anything within 0.8 hits regardless of angle.
        /// </summary>
        protected bool InArc(Vector2 dir, Player p, float reach, float arcDegrees)
        {
            Vector2 to = (Vector2)p.transform.position - (Vector2)player.transform.position;
            float range = Reach(reach) + p.transform.localScale.x * 0.4f;
            if (to.magnitude > range) return false;
            if (to.magnitude < 0.8f) return true;
            return Vector2.Angle(dir, to) <= arcDegrees;
        }

        /// <summary>
        /// Scales range only by RangeMult, not SizeScale. Returns null when no enemy is strictly
        /// closer than that.
        /// </summary>
        protected Player NearestEnemy(float range)
        {
            Player best = null;
            float bestDist = range * StandStats.RangeMult(player);
            foreach (Player p in Enemies())
            {
                float d = Vector2.Distance(p.transform.position, player.transform.position);
                if (d < bestDist) { bestDist = d; best = p; }
            }
            return best;
        }

        /// <summary>
        /// Sends a damage vector along dir whose length is the stat-adjusted damage, credited to
        /// the owner.
        /// </summary>
        protected void Hit(Player target, Vector2 dir, float damage) =>
            target.data.healthHandler.CallTakeDamage(dir * StandStats.Damage(player, damage), target.transform.position, null, player, true);

        /// <summary>
        /// The effect goes out once up front; the coroutine then deals the hits locally.
        /// </summary>
        protected void Barrage(Vector2 dir, float hitDamage, float finisherDamage, float reach, float arc,
            Action<Player, bool> onHit = null, float healAllies = 0f)
        {
            StandNet.SendFx(player, FxBarrage, dir, Vector2.zero);
            StartCoroutine(BarrageRoutine(dir, hitDamage, finisherDamage, reach, arc, onHit, healAllies));
        }

        private System.Collections.IEnumerator BarrageRoutine(Vector2 dir, float hitDamage, float finisherDamage,
            float reach, float arc, Action<Player, bool> onHit, float healAllies)
        {
            float start = Time.time;
            float nextPulse = Time.time + BarragePulse;
            int left = BarrageHits;
            while (left > 0)
            {
                // The first hit lands one interval after the call, not immediately.
                yield return new WaitForSeconds(HitInterval);
                // Stops the barrage early, with no finisher, if the owner is gone or dies.
                if (player == null || player.data.dead) yield break;
                // Extends only while BarrageHoldMax (zero by default) has not elapsed since the
                // start, a pulse gap has passed and Block is held. It re-aims, refills the hit
                // count and resends the effect so remote animation restarts.
                if (Time.time >= nextPulse && Time.time - start < BarrageHoldMax && BlockHeld())
                {
                    nextPulse = Time.time + BarragePulse;
                    dir = AimDir();
                    left = BarrageHits;
                    StandNet.SendFx(player, FxBarrage, dir, Vector2.zero);
                }
                // The finisher is the tick where the count reaches zero, so each refill postpones
                // it.
                bool finisher = --left == 0;
                // Point 60% of the reach ahead. Normal ticks pull targets toward it with a small
                // forward push to keep them in the stream; the finisher launches them 28 forward
                // and 8 up.
                Vector2 strikePoint = (Vector2)player.transform.position + dir * Reach(reach) * 0.6f;
                foreach (var p in new List<Player>(Enemies()))
                {
                    if (!InArc(dir, p, reach, arc)) continue;
                    Hit(p, dir, finisher ? finisherDamage : hitDamage);
                    if (finisher)
                        StandNet.SendPush(p, dir * 28f + Vector2.up * 8f, 0.18f);
                    else
                        StandNet.SendPush(p, dir * 3f + (strikePoint - (Vector2)p.transform.position) * 4f, HitInterval + 0.02f);
                    if (onHit != null) onHit(p, finisher);
                }
                // Non-player objects take damage on every tick too, finisher damage on the last.
                HitObjects(dir, finisher ? finisherDamage : hitDamage, reach, arc);
                // Allies in the arc, excluding the owner, are healed on each tick.
                if (healAllies > 0f)
                    foreach (var a in new List<Player>(Allies(false)))
                        if (InArc(dir, a, reach, arc)) StandNet.SendHeal(a, healAllies);
            }
        }

        /// <summary>Light attack, shaped by the gun's stats.</summary>
        public void Jab()
        {
            // Checks the game's own silence flag as well as the Stand silence.
            if (player == null || player.data.dead || player.data.isStunned || player.data.isSilenced) return;
            if (Time.time < nextJab) return;
            if (StandSilence.IsSilenced(player)) { Tell("Stand disc stolen!"); return; }

            var gun = player.data.weaponHandler != null ? player.data.weaponHandler.gun : null;
            float cycle = 1f, reach = JabReach, push = JabPush, slow = 0f;
            int hits = 1;
            if (gun != null)
            {
                // Fire-rate factor: attack speed 0.3 at multiplier 1 gives 1, or 0.35 s between
                // jabs; 0.6 gives 2, or 0.7 s. Clamped to 0.4–3.
                cycle = Mathf.Clamp(gun.attackSpeed / Mathf.Max(0.01f, gun.attackSpeedMultiplier) / BaseFireInterval, 0.4f, 3f);
                // Projectiles × bursts, clamped to 1–6: 3 projectiles in 3 bursts gives 9, capped
                // to 6.
                hits = Mathf.Clamp(Mathf.Max(1, gun.numberOfProjectiles) * Mathf.Max(1, gun.bursts), 1, MaxJabHits);
                // Reach grows with the square root of projectile speed, clamped to 0.8–1.6×: speed
                // 2 gives about 1.41, so reach ≈ 4.24.
                reach *= Mathf.Clamp(Mathf.Sqrt(Mathf.Max(0.01f, gun.projectileSpeed)), 0.8f, 1.6f);
                push *= Mathf.Clamp(gun.knockback, 0.3f, 3f);
                slow = gun.slow;
            }
            // The cooldown is set once per jab, not per punch.
            nextJab = Time.time + JabInterval * cycle * StandStats.CooldownMult(player);

            // one punch per projectile; extra punches deal half damage
            int fired = 0;
            // Punches land 0.06 s apart, and each one re-reads the aim.
            Repeat(hits, 0.06f, () =>
            {
                // fired is captured by the lambda, so only the first punch gets full damage.
                JabHit(AimDir(), fired++ == 0 ? JabDamage : JabDamage * 0.5f, reach, push, slow);
            });
        }

        /// <summary>
        /// One jab punch: effect, damage, knockback with a 30% upward part, optional slow, then
        /// objects.
        /// </summary>
        private void JabHit(Vector2 dir, float damage, float reach, float push, float slow)
        {
            StandNet.SendFx(player, FxJab, dir, Vector2.zero);
            foreach (var p in new List<Player>(Enemies()))
            {
                if (!InArc(dir, p, reach, JabArc)) continue;
                Hit(p, dir, damage);
                StandNet.SendPush(p, dir * push + Vector2.up * push * 0.3f, 0.12f);
                if (slow > 0f) StandNet.SendSlow(p, slow);
            }
            HitObjects(dir, damage, reach, JabArc);
        }

        /// <summary>
        /// A stunned or silenced owner never counts as holding Block, which ends barrage
        /// extensions.
        /// </summary>
        private bool BlockHeld()
        {
            if (player.data.isStunned || StandSilence.IsSilenced(player)) return false;
            var actions = player.data.playerActions;
            return actions != null && actions.Block != null && actions.Block.IsPressed;
        }

        // ---------------------------------------------------------------- abilities toolkit

        protected Vector2 Pos => (Vector2)player.transform.position;
        /// <summary>
        /// Direction angle in degrees, counter-clockwise from +x.
        /// </summary>
        protected static float Deg(Vector2 d) => Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;

        /// <summary>Fire projectiles from in front of the player, replicated to every client.</summary>
        protected void Volley(ProjectileKind kind, Vector2 dir, float spread = 0f, int count = 1)
        {
            // Projectiles start 0.8 × SizeScale ahead of the player.
            StandNet.SendVolley(player, kind, Pos + dir * 0.8f * SizeScale, Deg(dir), spread, count);
        }

        protected void Repeat(int times, float interval, Action action)
        {
            StartCoroutine(RepeatRoutine(times, interval, action));
        }

        /// <summary>
        /// The first action runs at once and later ones after each interval. A count of zero does
        /// nothing, and the loop stops if the owner is gone or dead.
        /// </summary>
        private System.Collections.IEnumerator RepeatRoutine(int times, float interval, Action action)
        {
            for (int i = 0; i < times; i++)
            {
                if (i > 0) yield return new WaitForSeconds(interval);
                if (player == null || player.data.dead) yield break;
                action();
            }
        }

        /// <summary>Visual lunge without a strike (for glide-style abilities).</summary>
        protected void Lunge(Vector2 dir) => StandNet.SendFx(player, FxCast, dir, Pos);
        protected void Shout(string text) => Shout(text, Pos + Vector2.up * 2.5f);
        /// <summary>
        /// Shout color is the glow tinted a quarter toward white.
        /// </summary>
        protected void Shout(string text, Vector2 at) =>
            StandNet.SendShout(at, text, Color.Lerp(Look.Glow, Color.white, 0.25f), 7f);
        protected void Ring(Vector2 at, float from, float to, float life, bool filled = false)
        {
            // Glow color at 0.85 alpha.
            var c = Look.Glow; c.a = 0.85f;
            StandNet.SendRing(at, c, from, to, life, filled);
        }
        protected void Line(Vector2 from, Vector2 to, float thickness = 0.35f)
        {
            StandNet.SendLine(from, to, 0, Look.Glow, thickness, 0.5f);
        }

        protected void Resist(float multiplier, float seconds) =>
            StandNet.SendResist(player, multiplier, seconds, Look.Glow);

        /// <summary>
        /// Unlike NearestEnemy, this uses full Reach (size and range) plus the target's radius,
        /// matching InArc without the angle test.
        /// </summary>
        protected List<Player> EnemiesWithin(float range)
        {
            var inRange = new List<Player>();
            foreach (Player p in Enemies())
                if (Vector2.Distance(p.transform.position, Pos) <= Reach(range) + p.transform.localScale.x * 0.4f)
                    inRange.Add(p);
            return inRange;
        }

        /// <summary>
        /// Returns a check for AddAbility's canUse that is evaluated when the slot is pressed.
        /// </summary>
        protected Func<bool> EnemyWithin(float range) => () => NearestEnemy(range) != null;

        /// <summary>Heals the player and every ally within range.</summary>
        protected void HealAround(float range, float amount)
        {
            // Includes the owner. The range is not scaled by size or stats.
            foreach (Player p in new List<Player>(Allies(true)))
                if (Vector2.Distance(p.transform.position, Pos) <= range)
                    StandNet.SendHeal(p, amount);
        }

        /// <summary>
        /// Sprite 1 draws a white line of thickness 1; any other sprite uses the glow at 1.2.
        /// </summary>
        protected void Teleport(Vector2 to, int lineSprite = 0)
        {
            StandNet.SendLine(Pos, to, lineSprite, lineSprite == 1 ? Color.white : Look.Glow,
                lineSprite == 1 ? 1f : 1.2f, 0.6f);
            StandNet.SendMove(player, to);
        }

        /// <summary>One punch: damage + knockback. Returns the players that were hit.</summary>
        protected List<Player> Punch(Vector2 dir, float damage, float reach, float arc, float knockback)
        {
            // Unlike Jab, this resolves at once without Repeat and reports who was struck.
            StandNet.SendFx(player, FxPunch, dir, Vector2.zero);
            var hit = new List<Player>();
            foreach (var p in new List<Player>(Enemies()))
            {
                if (!InArc(dir, p, reach, arc)) continue;
                Hit(p, dir, damage);
                if (knockback > 0f)
                    StandNet.SendPush(p, dir * knockback + Vector2.up * knockback * 0.3f, 0.18f);
                hit.Add(p);
            }
            HitObjects(dir, damage, reach, arc);
            return hit;
        }

        /// <summary>
        /// Damages colliders on the projectile mask around the owner, skipping players and
        /// projectiles. Each Damagable is hit once through the HashSet; HealthHandlers are
        /// excluded, since players take damage through Hit. If any networked physics object was in
        /// range, one push is sent afterwards: 18 damage gives a strength of 2700.
        /// </summary>
        protected void HitObjects(Vector2 dir, float damage, float reach, float arc)
        {
            float range = Reach(reach);
            bool pushed = false;
            var seen = new HashSet<Damagable>();
            foreach (var c in Physics2D.OverlapCircleAll(Pos, range, StandPhysics.ProjectileMask(player)))
            {
                if (c == null || c.GetComponentInParent<Player>() != null || c.GetComponentInParent<ProjectileHit>() != null) continue;
                Vector2 at = c.bounds.ClosestPoint(Pos);
                Vector2 to = at - Pos;
                // As in InArc, colliders within 0.8 ignore the angle test.
                if (to.magnitude > 0.8f && Vector2.Angle(dir, to) > arc) continue;
                var d = c.GetComponentInParent<Damagable>();
                if (d != null && !(d is HealthHandler) && seen.Add(d))
                    d.CallTakeDamage(dir * StandStats.Damage(player, damage), at, null, player, true);
                if (c.GetComponentInParent<NetworkPhysicsObject>() != null) pushed = true;
            }
            if (pushed) StandNet.SendObjectPush(player, Pos, dir, range, arc, damage * ObjectPushPerDamage);
        }

        /// <summary>Trigger a fx on the owner's Stand without running more ability code.</summary>
        protected void SendCast(int fx, Vector2 dir, Vector2 at)
        {
            StandNet.SendFx(player, fx, dir, at);
        }

        /// <summary>Animation entry point for StandNet (runs on every client).</summary>
        public void PlayFx(int fx, Vector2 dir, Vector2 at)
        {
            // anything from FxCast up animates as a cast
            if (fx >= FxCast)
            {
                // Cast lunges last 0.35 s. OnFx receives the normalized direction.
                lungeFx = FxCast;
                lungeDir = dir.sqrMagnitude > 0.01f ? dir.normalized : Vector2.right;
                lungeStart = Time.time;
                Sfx.Play("cast", 0.5f, 1f);
                OnFx(fx, lungeDir, at);
                return;
            }
            if (fx == FxBarrage || fx == FxPunch)
            {
                lungeFx = fx;
                lungeDir = dir.sqrMagnitude > 0.01f ? dir.normalized : Vector2.right;
                lungeStart = Time.time;
                // Resetting the throttles makes the first fist, cry and sound appear on the next
                // LateUpdate.
                nextFist = nextCry = nextPunchSound = Time.time;
                if (fx == FxPunch)
                {
                    Sfx.Play("heavy", 0.9f, 1f);
                    // Heavy punches throw a larger, longer strike than a jab.
                    SpawnStrike(lungeDir, SizeScale, 2.2f, 0.18f, 1.8f);
                    // The cry pops only once the visuals exist.
                    if (root != null)
                        PopText.Spawn(Cry + "!", LungePosition(SizeScale) + (Vector3)(lungeDir * 0.6f) + Vector3.up,
                            CryColor, 9f, 0.6f, Vector3.up);
                }
            }
            else if (fx == FxJab)
            {
                // A jab reuses the punch lunge length and snaps the body 70% of the way to the
                // lunge point at once.
                lungeFx = FxPunch;
                lungeDir = dir.sqrMagnitude > 0.01f ? dir.normalized : Vector2.right;
                lungeStart = Time.time;
                if (root != null) root.position = Vector3.Lerp(root.position, LungePosition(SizeScale), 0.7f);
                Sfx.Play("punch", 0.8f, UnityEngine.Random.Range(0.85f, 1.05f));
                SpawnStrike(lungeDir, SizeScale, 1.8f, 0.14f, 1.4f);
            }
            else
                OnFx(fx, dir, at);
        }

        protected virtual Color CryColor => new Color(1f, 0.85f, 0.35f);

        /// <summary>
        /// Barrage lunges last hits × interval + 0.1, casts 0.35 s and everything else 0.25 s.
        /// </summary>
        private float LungeLength => lungeFx == FxBarrage ? BarrageHits * HitInterval + 0.1f
            : lungeFx == FxCast ? 0.35f : PunchLength;
        /// <summary>
        /// lungeStart begins at −10, so no lunge plays at startup.
        /// </summary>
        protected bool Lunging => Time.time - lungeStart < LungeLength;

        /// <summary>
        /// Runs on every client. Visuals are built lazily the first time the owner is visible.
        /// </summary>
        protected virtual void LateUpdate()
        {
            bool visible = player != null && !player.data.dead && player.gameObject.activeInHierarchy;
            if (visible && root == null) Build();
            // Runs before the root check so leftover fists keep fading.
            UpdateFists();
            if (root == null) return;
            // Dead or inactive owners hide the body instead of destroying it.
            if (root.gameObject.activeSelf != visible) root.gameObject.SetActive(visible);
            if (!visible) return;

            Vector3 body = player.transform.position;
            float scale = SizeScale;
            Vector3 target;
            bool faceRight;
            float alpha;

            if (Lunging)
            {
                faceRight = lungeDir.x >= 0f;
                target = LungePosition(scale);
                alpha = 0.92f;
                // Barrage visuals and WhileBarraging run every frame for the whole lunge.
                if (lungeFx == FxBarrage) { SpawnBarrageFx(scale); WhileBarraging(lungeDir); }
            }
            else
            {
                Vector2 aim = AimDir();
                faceRight = aim.x >= 0f;
                // Mirrors the anchors with facing, so the first anchor stays behind the player.
                float flip = faceRight ? -1f : 1f;
                // Index 0 sits behind at shoulder height, index 1 on the opposite side higher up,
                // and every later index stacks 0.6 higher on alternating sides: index 3 has y =
                // 1.6 + 1.8 = 3.4.
                Vector3[] anchors =
                {
                    new Vector3(0.95f * flip, 0.7f, 0f),
                    new Vector3(-0.8f * flip, 1.5f, 0f),
                    new Vector3(0.4f * flip * (standIndex % 2 == 0 ? 1f : -1f), 1.6f + 0.6f * standIndex, 0f),
                };
                Vector3 anchor = standIndex == 0 || standIndex == 1 ? anchors[standIndex] : anchors[anchors.Length - 1];
                // Gentle 0.08 bob, phase-shifted by index so stacked Stands don't move in step.
                target = body + (anchor + Vector3.up * Mathf.Sin(Time.time * 2.2f + standIndex) * 0.08f) * scale;
                alpha = IdleAlpha;
            }

            // A silenced Stand fades to a quarter of its alpha.
            if (StandSilence.IsSilenced(player)) alpha *= 0.25f;

            // Follows faster while lunging so strikes read as quick.
            root.position = Vector3.Lerp(root.position, target, Lunging ? 0.6f : 0.2f);
            root.localScale = Vector3.one * scale;
            standSr.transform.localScale = Vector3.one * BodyScale;
            standSr.flipX = !faceRight;
            Color c = standSr.color;
            // Alpha eases at 4 per second; Build starts it at 0, so the body fades in.
            c.a = Mathf.MoveTowards(c.a, alpha, Time.deltaTime * 4f);
            standSr.color = c;

            if (cooldownLabel != null)
            {
                // The label shows only on the owner's client, and only when cooldown text is
                // enabled or the HUD is off.
                bool allowed = StandConfig.CooldownText.Value || !StandConfig.Hud.Value;
                string text = IsLocal && allowed ? CooldownText() : null;
                bool show = text != null;
                if (cooldownLabel.gameObject.activeSelf != show) cooldownLabel.gameObject.SetActive(show);
                if (show) cooldownLabel.text = text;
            }

            // Ambient bursts repeat every 4–9 s.
            if (Time.time >= nextMenacing)
            {
                nextMenacing = Time.time + UnityEngine.Random.Range(4f, 9f);
                MenacingFx.Burst(body, UnityEngine.Random.Range(2, 4));
            }
        }

        /// <summary>
        /// Lunge point: 1.3 ahead and 0.3 up, both scaled.
        /// </summary>
        private Vector3 LungePosition(float scale) =>
            player.transform.position + (Vector3)(lungeDir * 1.3f * scale) + Vector3.up * 0.3f * scale;
        protected virtual float IdleAlpha => 0.6f;
        protected virtual float BodyScale => 1f;

        /// <summary>
        /// The while loop catches up in 0.02 s steps from the lunge start, so low frame rates spawn
        /// several fists in one frame.
        /// </summary>
        private void SpawnBarrageFx(float scale)
        {
            Vector2 side = new Vector2(-lungeDir.y, lungeDir.x);
            while (Time.time >= nextFist)
            {
                nextFist += 0.02f;
                SpawnStrike(lungeDir + side * UnityEngine.Random.Range(-0.35f, 0.35f), scale,
                    UnityEngine.Random.Range(1.4f, 2.4f), 0.12f, 1f);
            }
            if (Time.time >= nextPunchSound)
            {
                nextPunchSound = Time.time + 0.055f;
                Sfx.Play("punch", 0.45f, UnityEngine.Random.Range(0.85f, 1.25f));
            }
            if (Time.time >= nextCry)
            {
                nextCry = Time.time + 0.14f;
                // The last 0.16 s of the lunge shows the loud cry with a heavy sound.
                bool final = Time.time - lungeStart > LungeLength - 0.16f;
                // hovers around the punching fists
                Vector3 hand = root.position + (Vector3)(lungeDir * 1.8f * scale
                    + side * UnityEngine.Random.Range(-1.2f, 1.2f)
                    + Vector2.up * UnityEngine.Random.Range(0.4f, 1.4f));
                PopText.Spawn(final ? Cry + "!!" : Cry, hand, CryColor,
                    final ? 9f : 6f, 0.55f, Vector3.up * 1.2f);
                if (final) Sfx.Play("heavy", 0.8f, 1f);
            }
        }

        /// <summary>
        /// Starts slightly behind the lunge point with sideways jitter and travels distance × scale
        /// along dir over life seconds. It is tracked in fists, which UpdateFists moves and fades.
        /// </summary>
        private void SpawnStrike(Vector2 dir, float scale, float distance, float life, float size)
        {
            if (root == null) return;
            dir.Normalize();
            Vector2 side = new Vector2(-dir.y, dir.x);
            var obj = new GameObject(CardTitle + " Strike");
            var sr = obj.AddComponent<SpriteRenderer>();
            sr.sprite = StrikeSprite;
            // Drawn above the body, which sorts at 5.
            sr.sortingOrder = 42;
            obj.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
            obj.transform.localScale = Vector3.one * scale * size;
            Vector3 from = LungePosition(scale) - (Vector3)(dir * 0.3f * scale)
                + (Vector3)(side * UnityEngine.Random.Range(-0.4f, 0.4f) * scale);
            obj.transform.position = from;
            sr.color = Color.Lerp(Look.Body, Color.white, 0.35f);
            fists.Add(new FistFx { sr = sr, from = from, to = from + (Vector3)(dir * distance * scale), born = Time.time, life = life });
        }

        private struct FistFx { public SpriteRenderer sr; public Vector3 from; public Vector3 to; public float born; public float life; }
        private readonly List<FistFx> fists = new List<FistFx>();

        /// <summary>
        /// Walks backwards so RemoveAt keeps indices valid. The square-root ease moves fast then
        /// slows while alpha falls as 1 − t²: at t = 0.5 a fist is 71% along at 0.75 alpha.
        /// </summary>
        private void UpdateFists()
        {
            Color c0 = Color.Lerp(Look.Body, Color.white, 0.35f);
            for (int i = fists.Count - 1; i >= 0; i--)
            {
                var fx = fists[i];
                float t = (Time.time - fx.born) / fx.life;
                if (fx.sr == null || t >= 1f)
                {
                    if (fx.sr != null) Destroy(fx.sr.gameObject);
                    fists.RemoveAt(i);
                    continue;
                }
                fx.sr.transform.position = Vector3.Lerp(fx.from, fx.to, Mathf.Sqrt(t));
                Color c = c0; c.a = 1f - t * t;
                fx.sr.color = c;
            }
        }

        /// <summary>
        /// Harmless at startup because lungeStart keeps Lunging false.
        /// </summary>
        private int lungeFx = -1;
        private float lungeStart = -10f;
        protected Vector2 lungeDir = Vector2.right;

        /// <summary>
        /// root is created without a parent, so it follows the player only through LateUpdate.
        /// </summary>
        private void Build()
        {
            root = new GameObject(CardTitle).transform;
            root.position = player.transform.position;

            var body = new GameObject("Body");
            body.transform.SetParent(root, false);
            standSr = body.AddComponent<SpriteRenderer>();
            standSr.sprite = StandSprites.Humanoid(Look);
            standSr.sortingOrder = 5;
            standSr.color = new Color(1f, 1f, 1f, 0f);
            // per-slot cooldown numbers, only while something is on cooldown
            try
            {
                // Sits 1.5 above the body, inside root so it follows and scales with it.
                var ccd = new GameObject("AbilityCooldown");
                ccd.transform.SetParent(root, false);
                ccd.transform.localPosition = new Vector3(0f, 1.5f, 0f);
                cooldownLabel = ccd.AddComponent<TextMeshPro>();
                cooldownLabel.fontSize = 4f;
                cooldownLabel.alignment = TextAlignmentOptions.Center;
                cooldownLabel.enableWordWrapping = false;
                cooldownLabel.color = Color.Lerp(Look.Glow, Color.white, 0.3f);
                var ccdRend = ccd.GetComponent<MeshRenderer>();
                if (ccdRend != null) ccdRend.sortingOrder = 6;
                // Stays hidden until CooldownText returns text.
                ccd.SetActive(false);
            }
            catch (Exception e) { Debug.Log($"[JoJo] no cooldown label: {e.Message}"); }
        }

        // ---------------------------------------------------------------- state

        protected class Ability
        {
            public string Name;
            public float Cooldown;
            /// <summary>
            /// Last scaled cooldown length; the default 1 covers the time before first use.
            /// </summary>
            public float Duration = 1f;
            /// <summary>
            /// Time.time at which the slot can fire again; 0 means ready.
            /// </summary>
            public float ReadyAt;
            public Action<Vector2> Use;
            public Func<bool> CanUse;
            public bool InStoppedTime;
        }
    }
}
