/*
 * A rare card and the stand it grants: the card raises health and damage, and the stand extends
 * The World with a longer barrage that, while held, turns nearby enemy projectiles back along the
 * punch direction. Its four abilities are a knife volley, lightning on up to three of the nearest
 * enemies, a punch that stuns, silences and heals the user for each target, and a time stop longer
 * than the base stand's. Inherited members such as the MUDA cry come from the base class unless
 * they are overridden here.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TheWorldOverHeavenCard : StandCard<TheWorldOverHeavenStand>
    {
        public const string CardTitle = "The World Over Heaven";
        private const float HealthBonus = 1.3f;
        private const float DamageBonus = 1.25f;
        protected override string Title => CardTitle;

        /// <summary>
        /// Assigns 1.3 and 1.25 directly; GetStats formats the same constants, so the card text
        /// follows any change made here.
        /// </summary>
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "The World, fused with a Saint's Corpse Part. Its fists overwrite reality itself.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;

        /// <summary>
        /// The T slot text is built from HeavenStopTime with the format 0.#, so 4.5 reads as 4.5s
        /// and a whole 5 would read as 5s.
        /// </summary>
        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                Slot("Block", "MUDA barrage (hold), reflects"),
                Slot("Q", "Knife throw"),
                Slot("E", "Heaven's lightning"),
                Slot("R", "Overwrite reality"),
                Slot("T", "ZA WARUDO " + TheWorldOverHeavenStand.HeavenStopTime.ToString("0.#") + "s"),
            };
    }

    public class TheWorldOverHeavenStand : TheWorldStand
    {
        public const float HeavenStopTime = 4.5f;
        private const float LightningRange = 20f;
        private const int LightningBolts = 3;
        private const float BarrageReach = 3.8f;
        public override string CardTitle => "The World Over Heaven";
        private static readonly StandLook look = new StandLook
        {
            Key = "the_world_over_heaven",
            Head = HeadStyle.Helmet,
            Body = new Color(0.96f, 0.94f, 0.86f),
            Glow = new Color(1f, 0.97f, 0.75f),
            Accent = new Color(0.92f, 0.75f, 0.30f),
            Detail = new Color(0.45f, 0.80f, 1f),
            Eye = new Color(1f, 0.92f, 0.50f),
        };
        public override StandLook Look => look;

        public override int BarrageHits => 16;
        public override float HitInterval => 0.04f;
        protected override float IdleAlpha => 0.7f;
        protected override Color CryColor => new Color(1f, 0.95f, 0.7f);
        protected override float BarrageHoldMax => 3f;

        /// <summary>
        /// The callback stuns only on the final barrage hit, for half a second; earlier hits get
        /// nothing extra from it.
        /// </summary>
        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 35f, BarrageReach, 65f,
                (t, last) => { if (last) StandNet.SendStun(t, 0.5f); });
        }

        /// <summary>
        /// Scans every ProjectileHit in the scene on each call. Projectiles of the user or a
        /// teammate, and projectiles without a MoveTransform, are left alone.
        /// </summary>
        protected override void WhileBarraging(Vector2 dir)
        {
            float r = Reach(BarrageReach) + 0.6f;
            foreach (var hit in UnityEngine.Object.FindObjectsOfType<ProjectileHit>())
            {
                if (hit == null || hit.ownPlayer == player) continue;
                if (hit.ownPlayer != null && hit.ownPlayer.teamID == player.teamID) continue;
                MoveTransform mt = hit.GetComponent<MoveTransform>();
                if (mt == null) continue;
                Vector2 toIt = (Vector2)hit.transform.position - Pos;
                Vector2 vel = mt.velocity;
                // Skipped: anything beyond r; anything past 1.2 units that lies more than 80
                // degrees off dir; and anything already moving with a positive component along
                // dir, which also keeps a reflected projectile from being turned again while dir
                // stays the same.
                if (toIt.magnitude > r || (toIt.magnitude > 1.2f && Vector2.Angle(dir, toIt) > 80f) || Vector2.Dot(vel, dir) > 0)
                continue;
                // The new speed is at least 20 and then raised by a tenth: a bullet at speed 10
                // leaves at 22, and one at speed 30 leaves at 33.
                mt.velocity = dir * (Mathf.Max(vel.magnitude, 20f) * 1.1f);
                hit.RemoveOwnPlayerFromPlayersHit();
                RingFx.Spawn(hit.transform.position, new Color(1f, 0.95f, 0.7f, 0.9f), 0.1f, 0.7f, 0.25f);
                Sfx.Play("punch", 0.5f, 1.6f);
            }
        }

        protected override void DefineAbilities()
        {
            AddAbility("Knife throw", 6f, dir =>
            {
                Lunge(dir); Volley(ProjectileKind.Knife, dir, 40f, 8);
            });
            AddAbility("Heaven's lightning", 9f, dir =>
            {
                Lunge(dir);
                Shout("OVER HEAVEN");
                var targets = EnemiesWithin(LightningRange);
                // Sorted nearest first, so the three-bolt cap picks the closest enemies; with five
                // in range, the two farthest are spared.
                targets.Sort((a, b) => Vector2.Distance(a.transform.position, Pos)
                    .CompareTo(Vector2.Distance(b.transform.position, Pos)));
                for (int i = 0; i < targets.Count && i < LightningBolts; i++)
                {
                    StandNet.SendLightning(targets[i].transform.position, Look.Glow);
                    Hit(targets[i], Vector2.down, 35f);
                    StandNet.SendStun(targets[i], 0.5f);
                }
            }, EnemyWithin(LightningRange));
            AddAbility("Overwrite reality", 12f, dir =>
            {
                // The heal is sent once for each player the punch returns, so hitting two targets
                // heals the user 60.
                foreach (Player target in Punch(dir, 50f, 4.2f, 60f, 32f))
                {
                    StandNet.SendStun(target, 0.6f);
                    StandNet.SendSilence(target, 4f);
                    Ring(target.transform.position, 0.3f, 3f, 0.5f);
                    Shout("OVERWRITE", (Vector2)target.transform.position + Vector2.up * 2f);
                    StandNet.SendHeal(player, 30f);
                }
            });
            AddAbility("Za Warudo", 28f, dir =>
            {
                StandNet.SendTimeStop(player, HeavenStopTime);
            });
        }
    }
}
