/*
 * Records a rolling position history for every player and uses it to send people back in time, and
 * makes the block punch strike a second time after a delay. On the local instance, Update samples
 * each player's position every 0.1 s and keeps 4 s of samples. PositionAgo reads that shared
 * history for both replay abilities. The block move punches at once and starts Echo, which waits
 * and then hits enemies near the spot the first blow aimed at.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    // Moody Blues — Abbacchio's Stand. It replays the past: every punch lands twice, and it can
    // send an enemy back where they were a few seconds ago — or its own user.
    public class MoodyBluesCard : StandCard<MoodyBluesStand>
    {
        public const string CardTitle = "Moody Blues";
        const float HealthBonus = 1.1f;

        protected override string Title => CardTitle;
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
        }
        protected override string GetDescription() => "Abbacchio's Stand. It replays the past: punches land twice, and people go back where they were.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DefensiveBlue;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Health", Pct(HealthBonus)),
            Slot("Block", "Replayed punch"),
            Slot("Q", "Replay them (" + MoodyBluesStand.ReplayThem.ToString("0.#") + "s back)"),
            Slot("E", "Replay me (" + MoodyBluesStand.ReplayMe.ToString("0.#") + "s back)"),
            Slot("R", "Barrage"),
        };
    }

    public class MoodyBluesStand : Stand
    {
        /// <summary>
        /// Both lookbacks must stay under Keep (4 s); for a longer one, PositionAgo would return
        /// the oldest kept sample instead. Both values are also printed on the card.
        /// </summary>
        public const float ReplayThem = 3f;
        public const float ReplayMe = 2.5f;

        static readonly StandLook look = new StandLook
        {
            Key = "moody_blues", Head = HeadStyle.Helmet, Body = new Color(0.55f, 0.62f, 0.85f),
            Glow = new Color(0.75f, 0.85f, 1f), Accent = new Color(0.3f, 0.32f, 0.5f),
            Detail = new Color(0.4f, 1f, 0.75f), Eye = new Color(0.4f, 1f, 0.75f),
        };

        struct Sample { public float time; public Vector2 pos; }

        /// <summary>
        /// Holds one list per player seen, oldest sample first, about 40 entries at most. A list is
        /// emptied on death, deactivation or a long jump, but its key stays.
        /// </summary>
        readonly Dictionary<Player, List<Sample>> history
            = new Dictionary<Player, List<Sample>>();

        float nextSample;

        const float ReplayRange = 15f;
        const float SampleEvery = 0.1f;
        const float Keep = 4f;
        const float EchoDelay = 0.8f;

        public override string CardTitle => "Moody Blues";
        public override StandLook Look => look;
        public override string Cry => "REPLAY";

        protected override void OnBlockMove(Vector2 dir)
        {
            Punch(dir, 18f, 3f, 55f, 14f);
            // The present, replayed a moment later where the blow landed.
            StartCoroutine(Echo(Pos + dir * Reach(1.8f), dir));
        }

        IEnumerator Echo(Vector2 at, Vector2 dir)
        {
            yield return new WaitForSeconds(EchoDelay);
            // The user may die or leave during the wait, and the echo is then dropped.
            if (player == null || player.data.dead) yield break;
            Ring(at, 0.3f, 2.2f, 0.35f, false);
            // Iterates a copy of the enemy collection, so the loop does not walk the live
            // collection while hits are applied.
            foreach (var h in new List<Player>(Enemies()))
            {
                // The hit radius grows with the target's width. If Reach(1.6f) is r, a target with
                // x-scale 2 is hit up to r + 0.8 from the echo spot.
                if (Vector2.Distance(h.transform.position, at) > Reach(1.6f) + h.transform.localScale.x * 0.4f) continue;
                Hit(h, dir, 12f);
                StandNet.SendPush(h, dir * 12f + Vector2.up * 4f, 0.12f);
            }
        }

        protected override void DefineAbilities()
        {
            AddAbility("Replay them", 12f,
                delegate (Vector2 dir)
                {
                    var t = NearestEnemy(ReplayRange);
                    Vector2? then = PositionAgo(t, ReplayThem);
                    if (then == null) return;
                    StandNet.SendRing(t.transform.position, Look.Glow, 1.5f, 0.2f, 0.4f, false);
                    StandNet.SendRing(then.Value, Look.Glow, 0.2f, 1.5f, 0.4f, false);
                    Shout("REPLAY", then.Value + Vector2.up * 2f);
                    StandNet.SendMove(t, then.Value);
                    StandNet.SendStun(t, 0.4f);
                },
                delegate { var t = NearestEnemy(ReplayRange); return t != null && PositionAgo(t, ReplayThem) != null; });

            AddAbility("Replay me", 10f,
                delegate (Vector2 dir)
                {
                    // If this move carries the user more than 8 units, the next sample in Update
                    // clears the user's own history.
                    Vector2? then = PositionAgo(player, ReplayMe);
                    if (then != null) Teleport(then.Value, 0);
                },
                delegate { return PositionAgo(player, ReplayMe) != null; });

            AddAbility("Barrage", 8f, delegate (Vector2 dir) { Barrage(dir, 6f, 18f, 3f, 60f); });
        }

        protected override void Update()
        {
            base.Update();
            // Only the local instance records history, and at most once per SampleEvery; sampling
            // also needs the player manager to exist.
            if (player == null || !IsLocal || Time.time < nextSample || PlayerManager.instance == null) return;
            nextSample = Time.time + SampleEvery;
            foreach (Player p in PlayerManager.instance.players)
            {
                List<Sample> list;
                if (!history.TryGetValue(p, out list)) history[p] = list = new List<Sample>();
                Vector2 pos = p.transform.position;
                if (p.data.dead || !p.gameObject.activeInHierarchy) { list.Clear(); continue; }
                // A big jump means they respawned or were warped; don't replay through walls.
                if (list.Count > 0 && Vector2.Distance(list[list.Count - 1].pos, pos) > 8f) list.Clear();
                // Appends the newest sample, then drops samples older than Keep from the front, so
                // the list stays in time order.
                list.Add(new Sample { time = Time.time, pos = pos });
                while (list.Count > 0 && Time.time - list[0].time > Keep) list.RemoveAt(0);
            }
        }

        // Where a player was `ago` seconds back: the first sample taken at or after that moment.
        Vector2? PositionAgo(Player p, float ago)
        {
            List<Sample> list;
            if (p == null || !history.TryGetValue(p, out list) || list.Count == 0) return null;
            // Example: with ago 3 at time 10, target is 7, and the oldest sample must be no later
            // than 8.5, at least half the lookback old, or the result is null. If the oldest
            // sample is at 8, the loop returns it, since every sample is later than 7.
            float target = Time.time - ago;
            if (Time.time - list[0].time < ago * 0.5f) return null; // not enough history yet
            foreach (Sample s in list)
            {
                if (s.time >= target) return s.pos;
            }
            // Reached only when every sample predates target, for example a lookback shorter than
            // the time since the last sample; the newest sample is returned.
            return list[list.Count - 1].pos;
        }
    }
}
