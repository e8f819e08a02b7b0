/*
 * Defines the Crazy Diamond card, which sets health, and the stand it grants. The block barrage
 * also heals teammates, and Restore heals within 8 units. Glass shards sends seven projectiles
 * after a lunge. Wall fusion is a single punch that stuns every player it hits.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class CrazyDiamondCard : StandCard<CrazyDiamondStand>
    {
        public const string CardTitle = "Crazy Diamond";
        private const float HealthBonus = 1.2f;

        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
        }

        protected override string GetDescription()
        {
            return "Josuke's Stand. Restores whatever it breaks.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DefensiveBlue;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                Slot("Block", "DORA, heals teammates"),
                Slot("Q", "Restore (heal)"),
                Slot("E", "Glass shards"),
                Slot("R", "Wall fusion (stun)")
            };
        }
    }

    /// <summary>Crazy Diamond (Josuke): its barrage heals teammates; it restores the
    /// area around it, throws glass shards and stuns with wall fusion.</summary>
    public class CrazyDiamondStand : Stand
    {
        public override string CardTitle => "Crazy Diamond";
        public override StandLook Look => look;
        public override string Cry => "DORA";

        protected override Color CryColor => new Color(0.6f, 0.85f, 1f);

        protected override void OnBlockMove(Vector2 dir)
        {
            // healAllies: 4 makes barrage hits heal teammates by 4, as the card text says.
            Barrage(dir, 7f, 22f, 3.2f, 60f, healAllies: 4f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Restore", 18f, dir =>
            {
                Ring(Pos, 8f, 0.5f, 0.6f, false);
                Shout("DORA!");
                HealAround(8f, 40f);
            });
            AddAbility("Glass shards", 7f, dir =>
            {
                Lunge(dir);
                Volley(ProjectileKind.Shard, dir, 30f, 7);
            });
            AddAbility("Wall fusion", 10f, dir =>
            {
                // Punch returns the players it hit, and each one is then stunned for 1.2 through
                // StandNet, so a miss stuns no one.
                foreach (var p in Punch(dir, 22f, 2.8f, 60f, 0f)) StandNet.SendStun(p, 1.2f);
            });
        }

        private static readonly StandLook look = new StandLook
        {
            Key = "crazy_diamond", Head = HeadStyle.Pompadour, Body = new Color(0.85f, 0.55f, 0.82f),
            Glow = new Color(0.75f, 0.9f, 1f), Accent = new Color(0.35f, 0.5f, 0.9f),
            Detail = new Color(0.4f, 0.85f, 1f), Eye = new Color(0.3f, 0.9f, 1f)
        };
    }
}
