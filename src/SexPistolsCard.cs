/*
 * Bends the user's own bullets toward enemies. Every frame, Update turns each live bullet of the
 * user's that has an enemy within 12 units by a capped angle, with a larger cap while the All out
 * window is open. The block move and All out only send an effect id through StandNet.SendFx. OnFx
 * either opens that window or aims every bullet at once at its nearest enemy within 40 units.
 * OwnBullets and NearestEnemyTo are the lookups both paths use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    // Sex Pistols — Mista's Stand. Eight bullets that curve toward enemies: a passive homing on
    // your own shots, and a strong one during All out. Block turns every bullet of yours still in
    // the air toward its nearest enemy — Pass!
    public class SexPistolsCard : StandCard<SexPistolsStand>
    {
        public const string CardTitle = "Sex Pistols";
        const float DamageBonus = 1.1f;

        protected override string Title => CardTitle;
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }
        protected override string GetDescription() => "Mista's Stand. Your bullets curve toward enemies.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Damage", Pct(DamageBonus)),
            Slot("Block", "Pass! (redirect bullets)"),
            Slot("Q", "All out (strong homing)"),
            Slot("E", "Stray shots"),
            Slot("R", "Bullet guard"),
        };
    }

    public class SexPistolsStand : Stand
    {
        public const float FrenzyTime = 5f;
        /// <summary>
        /// Turn rates are per second and are multiplied by Time.deltaTime in Update. At 60 fps the
        /// passive cap is 1.5 / 60 = 0.025 rad a frame and the frenzy cap is 7 / 60 ≈ 0.117.
        /// </summary>
        const float PassiveTurn = 1.5f; // rad/s
        const float FrenzyTurn = 7f;
        const float HomingRange = 12f;

        /// <summary>
        /// Effect ids passed to SendFx and matched in OnFx; the two values must stay distinct.
        /// </summary>
        const int FxKick = 4;
        const int FxFrenzy = 3;

        static readonly StandLook look = new StandLook
        {
            Key = "sex_pistols", Head = HeadStyle.Helmet, Body = new Color(0.95f, 0.85f, 0.4f),
            Glow = new Color(1f, 0.95f, 0.7f), Accent = new Color(0.85f, 0.3f, 0.25f),
            Detail = new Color(0.3f, 0.3f, 0.35f), Eye = new Color(0.15f, 0.15f, 0.2f),
        };

        public override string CardTitle => "Sex Pistols";
        public override StandLook Look => look;
        public override bool HolstersGun => false;
        protected override float BodyScale => 0.75f; // eight small members
        protected override float BlockMoveCooldown => 0.5f;

        /// <summary>
        /// Update uses FrenzyTurn until this time. It is set only in OnFx, so before any All out it
        /// is 0 and the passive rate applies.
        /// </summary>
        float frenzyUntil;

        protected override void OnBlockMove(Vector2 dir)
        {
            // Pass! — every bullet of yours in the air turns toward its nearest enemy.
            StandNet.SendFx(player, FxKick, dir, Pos);
        }

        protected override void DefineAbilities()
        {
            AddAbility("All out", 15f,
                delegate (Vector2 dir) { StandNet.SendFx(player, FxFrenzy, dir, Pos); });

            AddAbility("Stray shots", 6f,
                delegate (Vector2 dir) { Lunge(dir); Volley(ProjectileKind.Bearing, dir, 40f, 6); });

            AddAbility("Bullet guard", 15f,
                delegate (Vector2 dir)
                {
                    Shout("YAHAA!");
                    // A shell in front of the user kills enemy bullets entering it.
                    StandNet.SendEraseBullets(player, Pos, dir, 4f * SizeScale, 180f);
                    Resist(0.7f, 3f);
                });
        }

        protected override void OnFx(int fx, Vector2 dir, Vector2 at)
        {
            if (fx == FxFrenzy)
            {
                frenzyUntil = Time.time + FrenzyTime;
                PopText.Spawn("NUMBER 5! NUMBER 6! GO!", at + Vector2.up * 2.5f, new Color(1f, 0.9f, 0.4f), 6f, 1.2f, Vector3.up * 0.5f);
                return;
            }
            if (fx != FxKick) return;
            // Pass!: every bullet still in the air turns to its nearest enemy.
            int turned = 0;
            foreach (MoveTransform m in OwnBullets())
            {
                Player t = NearestEnemyTo(m.transform.position, 40f);
                // A bullet with no enemy within 40 units flies on as it was.
                if (t == null) continue;
                Vector2 toward = ((Vector2)t.transform.position - (Vector2)m.transform.position).normalized;
                // Keeps each bullet's speed and replaces only its direction: speed 20 aimed along
                // (0.6, 0.8) becomes (12, 16).
                m.velocity = toward * ((Vector2)m.velocity).magnitude;
                turned++;
            }
            if (turned > 0) PopText.Spawn("PASS!", at + Vector2.up * 2f, new Color(1f, 0.9f, 0.4f), 6f, 0.8f, Vector3.up * 0.6f);
        }

        protected override void Update()
        {
            base.Update();
            if (player == null) return;
            // The rate is chosen once per frame, so every bullet shares the same cap in that
            // frame.
            float turnLimit = (Time.time < frenzyUntil ? FrenzyTurn : PassiveTurn) * Time.deltaTime;
            foreach (MoveTransform m in OwnBullets())
            {
                Player t = NearestEnemyTo(m.transform.position, HomingRange);
                if (t == null) continue;
                Vector2 v = m.velocity;
                Vector2 want = ((Vector2)t.transform.position - (Vector2)m.transform.position).normalized * v.magnitude;
                // RotateTowards with a magnitude delta of 0 turns v toward want by at most
                // turnLimit radians without changing its length. A bullet already within the cap
                // ends up pointing straight at the target.
                m.velocity = Vector3.RotateTowards(v, want, turnLimit, 0f);
            }
        }

        IEnumerable<MoveTransform> OwnBullets()
        {
            // Scans the whole scene each time it is enumerated, which happens every frame in
            // Update and on every Pass!.
            foreach (ProjectileHit p in Object.FindObjectsOfType<ProjectileHit>())
            {
                if (p == null || p.ownPlayer != player) continue;
                MoveTransform m = p.GetComponent<MoveTransform>();
                // Bullets without an enabled MoveTransform are skipped, because velocity is
                // steered through that component.
                if (m != null && m.enabled) yield return m;
            }
        }

        Player NearestEnemyTo(Vector2 pos, float range)
        {
            Player best = null;
            // The search starts at the range, so only enemies strictly closer count. Ties keep the
            // first enemy found, and null means none is in range.
            float bestD = range;
            foreach (Player p in Enemies())
            {
                float d = Vector2.Distance(p.transform.position, pos);
                if (d < bestD) { bestD = d; best = p; }
            }
            return best;
        }
    }
}
