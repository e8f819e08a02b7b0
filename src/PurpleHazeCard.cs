/*
 * Pairs a damage card with a Stand whose moves burn or spread a damaging cloud. The block barrage
 * applies Burn only on its final hit. The two cloud abilities send a virus cloud owned by the user
 * through StandNet, with its size scaled by SizeScale and its damage by DamageStat.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    // Purple Haze — Fugo's Stand. Creeping death: a virus that bites everyone but you. The last
    // hit of a barrage infects.
    public class PurpleHazeCard : StandCard<PurpleHazeStand>
    {
        public const string CardTitle = "Purple Haze";
        /// <summary>
        /// Set as the gun damage modifier and shown on the card via Pct, both from this one
        /// constant.
        /// </summary>
        const float DamageBonus = 1.15f;

        protected override string Title => CardTitle;
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }
        protected override string GetDescription() => "Fugo's Stand. Its virus hurts everyone but you, teammates too.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Damage", Pct(DamageBonus)),
            Slot("Block", "UBASHAAA, infects"),
            Slot("Q", "Virus cloud"),
            Slot("E", "Capsule shot"),
            Slot("R", "Virus overload"),
            CardArt.Stat(false, "Virus", "hurts teammates"),
        };
    }

    public class PurpleHazeStand : Stand
    {
        static readonly StandLook look = new StandLook
        {
            Key = "purple_haze", Head = HeadStyle.Crest, Body = new Color(0.6f, 0.4f, 0.8f),
            Glow = new Color(0.8f, 0.95f, 0.5f), Accent = new Color(0.85f, 0.75f, 0.4f),
            Detail = new Color(0.5f, 0.85f, 0.25f), Eye = new Color(0.95f, 0.3f, 0.3f),
        };

        public override string CardTitle => "Purple Haze";
        public override StandLook Look => look;
        public override string Cry => "UBASHAAA";
        protected override Color CryColor => new Color(0.75f, 0.5f, 1f);

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 5f, 15f, 3f, 60f,
                delegate (Player target, bool last)
                {
                    // The barrage callback runs for each hit, and only the hit flagged last
                    // applies Burn. The amount is scaled by DamageStat: 6 × 1.5 = 9 when
                    // DamageStat is 1.5.
                    if (last) Burn.Apply(player, target, 6f * DamageStat, 3f, true);
                });
        }

        protected override void DefineAbilities()
        {
            AddAbility("Virus cloud", 16f,
                delegate (Vector2 dir)
                {
                    // The spawn point is taken before Lunge, so the cloud appears 4 × SizeScale
                    // ahead of where the user stood when the ability began.
                    Vector2 spawn = Pos + dir * 4f * SizeScale;
                    Lunge(dir);
                    Shout("PURPLE HAZE!", spawn + Vector2.up * 2.5f);
                    StandNet.SendVirusCloud(player, spawn, 3f * SizeScale, 12f * DamageStat, 4f);
                });

            AddAbility("Capsule shot", 8f,
                delegate (Vector2 dir)
                {
                    Lunge(dir);
                    Volley(ProjectileKind.Capsule, dir, 20f, 3);
                });

            AddAbility("Virus overload", 22f,
                delegate (Vector2 dir)
                {
                    Shout("UBASHAAA!");
                    // Centred on the user rather than ahead of them, with a larger radius and
                    // damage factor than Virus cloud (4 vs 3, 14 vs 12).
                    StandNet.SendVirusCloud(player, Pos, 4f * SizeScale, 14f * DamageStat, 4f);
                });
        }
    }
}
