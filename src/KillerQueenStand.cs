/*
 * Killer Queen keeps one bomb per user, either stuck to a player or left at a ground point, and
 * blows it up on demand. The block punch picks the bomb's target and broadcasts it through
 * NetworkingManager.RPC. RPCA_SetBomb and RPCA_Detonate then run on each client with the owner's
 * ID and find that owner's instance through Of. Every client draws the bomb and the blast, but
 * only the local instance applies damage. Separately, Update keeps a short history of the local
 * user's position and health for Rewind to use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnboundLib;
using UnboundLib.Networking;

namespace BizarreJoJoStands
{
    public class KillerQueenStand : Stand
    {
        private static readonly StandLook look = new StandLook
        {
            Key = "killer_queen",
            Head = HeadStyle.Ears,
            Body = new Color(0.95f, 0.6f, 0.8f),
            Glow = new Color(1f, 0.85f, 0.95f),
            Accent = new Color(0.85f, 0.45f, 0.7f),
            Detail = new Color(0.95f, 0.95f, 0.95f),
            Eye = new Color(0.35f, 0.1f, 0.3f)
        };

        public override string CardTitle => "Killer Queen";
        public override StandLook Look => look;
        public override string Cry => "SHIBOBOBOBO";
        protected override Color CryColor => new Color(1f, 0.6f, 0.85f);

        public const float BlastDamage = 55f;
        public const float BlastRadius = 3.2f;
        public const float RewindTime = 4f;

        /// <summary>
        /// Sentinels for bombTarget: values of 0 and above are player IDs, -1 means a ground bomb
        /// at bombGround, and -2 means no bomb. BombPos treats any negative value other than -1 as
        /// no bomb.
        /// </summary>
        private const int NoBomb = -2;
        private const int GroundBomb = -1;

        private int bombTarget = NoBomb;
        private Vector2 bombGround;
        /// <summary>
        /// LateUpdate creates this the first time it finds a bomb and hides it, rather than
        /// destroying it, when the bomb goes away. OnDestroy destroys it.
        /// </summary>
        private SpriteRenderer bombSr;

        private struct Moment
        {
            public float time;
            public Vector2 pos;
            public float health;
        }

        /// <summary>
        /// Moments are appended in time order, so the oldest is at index 0. At one moment per 0.1
        /// seconds over a 4.5-second window, this holds about 45 entries.
        /// </summary>
        private readonly List<Moment> history = new List<Moment>();
        private float nextRecord;

        protected override void OnBlockMove(Vector2 dir)
        {
            // Only the first touched player gets the bomb. Because bombTarget holds a single
            // value, planting a bomb replaces any bomb already set.
            List<Player> touched = Punch(dir, 18f, 2.6f, 60f, 10f);
            if (touched.Count > 0)
            {
                SendBomb(touched[0].playerID, Vector2.zero);
            }
            else
            {
                SendBomb(GroundBomb, Pos);
            }
        }

        protected override void DefineAbilities()
        {
            // Detonate is offered only while BombPos resolves. It runs through an RPC, so every
            // client plays the blast.
            AddAbility("Detonate", 1.5f,
                dir => NetworkingManager.RPC(typeof(KillerQueenStand), nameof(RPCA_Detonate), player.playerID),
                () => BombPos().HasValue);

            AddAbility("Sheer Heart Attack", 14f,
                dir =>
                {
                    Shout("SHEER HEART ATTACK!");
                    Volley(ProjectileKind.Tank, dir, 0f, 1);
                });

            // AddThird is called last, so the third ability comes after Detonate and Sheer Heart
            // Attack, in the order the cards list as Q, E and R.
            AddThird();
        }

        protected virtual void AddThird()
        {
            AddAbility("Stray Cat", 8f,
                dir =>
                {
                    Shout("STRAY CAT!");
                    Volley(ProjectileKind.Bubble, dir, 30f, 3);
                });
        }

        protected override void Update()
        {
            base.Update();
            // History is kept only by the local owner and is sampled at most ten times a second.
            if (player == null || !IsLocal || Time.time < nextRecord)
            {
                return;
            }
            nextRecord = Time.time + 0.1f;

            history.Add(new Moment
            {
                time = Time.time,
                pos = Pos,
                health = player.data.health
            });

            // Drops moments older than RewindTime plus a half-second margin. For example, at time
            // 20 every moment before 15.5 is removed, so a moment at or before 16 survives for
            // Rewind(4).
            while (history.Count > 0 && history[0].time < Time.time - RewindTime - 0.5f)
            {
                history.RemoveAt(0);
            }
        }

        /// <summary>
        /// Picks the latest moment at or before now minus seconds. If no moment is that old, for
        /// example with only 2 seconds recorded, it falls back to the oldest one. Health is only
        /// ever raised, by the difference, and the history is cleared, so the next rewind must wait
        /// for fresh samples. With an empty history the method does nothing.
        /// </summary>
        protected void Rewind(float seconds)
        {
            if (history.Count == 0)
            {
                return;
            }

            Moment target = history[0];
            foreach (Moment moment in history)
            {
                if (moment.time <= Time.time - seconds)
                {
                    target = moment;
                }
            }

            Sfx.Play("timeresume", 0.9f, 0.6f);
            Ring(Pos, 6f, 0.5f, 0.5f);
            StandNet.SendShout(Pos + Vector2.up * 2.5f, "BITES THE DUST", new Color(1f, 0.6f, 0.85f), 8f);
            Teleport(target.pos, 0);
            if (target.health > player.data.health)
            {
                StandNet.SendHeal(player, target.health - player.data.health);
            }
            history.Clear();
        }

        private void SendBomb(int target, Vector2 ground)
        {
            NetworkingManager.RPC(typeof(KillerQueenStand), nameof(RPCA_SetBomb),
                player.playerID, target, ground.x, ground.y);
        }

        [UnboundRPC]
        public static void RPCA_SetBomb(int ownerId, int target, float x, float y)
        {
            KillerQueenStand instance = Of(ownerId);
            if (instance == null)
            {
                return;
            }
            instance.bombTarget = target;
            instance.bombGround = new Vector2(x, y);
            Vector2? pos = instance.BombPos();
            if (pos.HasValue)
            {
                RingFx.Spawn(pos.Value, new Color(1f, 0.5f, 0.8f, 0.9f), 0.2f, 1.2f, 0.3f);
            }
        }

        [UnboundRPC]
        public static void RPCA_Detonate(int ownerId)
        {
            KillerQueenStand instance = Of(ownerId);
            if (instance == null)
            {
                return;
            }
            // The position is read before the bomb is cleared. The bomb is cleared even when its
            // position no longer resolves, so a bomb on a dead player is dropped.
            Vector2? pos = instance.BombPos();
            instance.bombTarget = NoBomb;

            if (!pos.HasValue)
            {
                return;
            }
            Vector2 blast = pos.Value;

            RingFx.Spawn(blast, new Color(1f, 0.55f, 0.15f, 0.9f), 0.5f, BlastRadius * 1.3f, 0.45f, true);
            Sfx.Play("boom");
            RingFx.Spawn(blast, new Color(1f, 0.9f, 0.6f, 1f), 0.3f, BlastRadius * 1.6f, 0.35f);
            PopText.Spawn("KILLER QUEEN HAS ALREADY TOUCHED THAT", blast + Vector2.up * 2.5f,
                new Color(1f, 0.6f, 0.85f), 6f, 1.4f, Vector3.up * 0.5f);

            // The effects above play on every client, while damage and pushes are applied once, by
            // the owner's local instance.
            if (!instance.IsLocal)
            {
                return;
            }
            foreach (Player enemy in new List<Player>(instance.Enemies()))
            {
                Vector2 off = (Vector2)enemy.transform.position - blast;
                // The reach grows with the enemy's horizontal scale. At scale 1, an enemy up to
                // 3.2 + 0.4 = 3.6 units away is hit.
                if (off.magnitude > BlastRadius + enemy.transform.localScale.x * 0.4f)
                {
                    continue;
                }
                // Within 0.1 units of the blast the offset is too small to normalize, so that
                // enemy is thrown straight up.
                Vector2 dir = off.sqrMagnitude > 0.01f ? off.normalized : Vector2.up;
                instance.Hit(enemy, dir, BlastDamage);
                StandNet.SendPush(enemy, dir * 25f + Vector2.up * 8f, 0.2f);
            }
        }

        private static KillerQueenStand Of(int playerId)
        {
            Player owner = StandNet.FindPlayer(playerId);
            return owner == null ? null : owner.GetComponent<KillerQueenStand>();
        }

        private Vector2? BombPos()
        {
            if (bombTarget == GroundBomb)
            {
                return bombGround;
            }
            if (bombTarget < 0)
            {
                return null;
            }
            Player target = StandNet.FindPlayer(bombTarget);
            if (target == null || target.data.dead)
            {
                return null;
            }
            // A bomb on a player floats 1.3 units above that player's position and moves with
            // them.
            return (Vector2)target.transform.position + Vector2.up * 1.3f;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            Vector2? bomb = BombPos();

            if (bomb.HasValue && bombSr == null)
            {
                bombSr = new GameObject("KillerQueenBomb").AddComponent<SpriteRenderer>();
                bombSr.sprite = StandSprites.Bomb();
                bombSr.sortingOrder = 43;
            }
            if (bombSr == null)
            {
                return;
            }

            bombSr.enabled = bomb.HasValue;
            if (!bomb.HasValue)
            {
                return;
            }
            bombSr.transform.position = bomb.Value;
            // The sprite pulses between 0.88 and 1.12 times its normal size, completing one cycle
            // about every 0.79 seconds (2π / 8).
            bombSr.transform.localScale = Vector3.one * (1f + Mathf.Sin(Time.time * 8f) * 0.12f);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The sprite lives on its own unparented GameObject, so destroying this component does
            // not remove it; it has to be destroyed here.
            if (bombSr != null)
            {
                Destroy(bombSr.gameObject);
            }
        }
    }
}
