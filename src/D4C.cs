/*
 * Defines the D4C card, which sets health and a 0.9 block cooldown multiplier, and the stand it
 * grants. The stand's abilities swap the user with the nearest enemy in range, give a short
 * resistance, and fire a six-shot revolver volley after a lunge. The block move is an eight-hit
 * barrage.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class D4CCard : StandCard<D4CStand>
    {
        public const string CardTitle = "D4C";
        private const float HealthBonus = 1.15f;
        /// <summary>
        /// GetStats shows this value as the fixed text -10%, not through Pct, so changing it means
        /// changing that string as well.
        /// </summary>
        private const float BlockCooldown = 0.9f;

        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            block.cdMultiplier = BlockCooldown;
        }

        protected override string GetDescription()
        {
            return "Dirty Deeds Done Dirt Cheap. Valentine's Stand slips between dimensions.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DefensiveBlue;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Block cooldown", "-10%"),
                Slot("Block", "DOJAAA barrage"),
                Slot("Q", "Dimension swap"),
                Slot("E", "Between dimensions"),
                Slot("R", "Revolver")
            };
        }
    }

    /// <summary>D4C (Valentine): swaps places with the nearest enemy, slips between
    /// dimensions to resist damage, and fires a revolver volley.</summary>
    public class D4CStand : Stand
    {
        /// <summary>
        /// Shared by the swap's EnemyWithin condition and its NearestEnemy search, so both look at
        /// the same radius.
        /// </summary>
        public const float SwapRange = 15f;

        public override string CardTitle => "D4C";
        public override StandLook Look => look;
        public override string Cry => "DOJAAA";
        public override int BarrageHits => 8;

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 22f, 3f, 60f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Dimension swap", 12f, dir =>
            {
                var target = NearestEnemy(SwapRange);
                // Both positions are read before either move is sent. The user lands on the
                // enemy's starting spot and the enemy on the user's, not on a position already
                // changed.
                var a = Pos;
                var b = (Vector2)target.transform.position;
                foreach (var spot in new[] { a, b })
                {
                    StandNet.SendRing(spot, new Color(0.9f, 0.3f, 0.45f, 0.8f), 1.6f, 0.2f, 0.4f, false);
                }
                // The shout is placed above the enemy's old spot, which is where the user is about
                // to arrive.
                StandNet.SendShout(b + Vector2.up * 2.2f, "DIRTY DEEDS DONE DIRT CHEAP", new Color(0.8f, 0.85f, 1f), 5.5f);
                StandNet.SendMove(player, b);
                StandNet.SendMove(target, a);
            }, EnemyWithin(SwapRange));
            AddAbility("Between dimensions", 18f, dir =>
            {
                Shout("D4C");
                Resist(0f, 1.2f);
            });
            AddAbility("Revolver", 6f, dir =>
            {
                Lunge(dir);
                Volley(ProjectileKind.Bearing, dir, 12f, 6);
            });
        }

        private static readonly StandLook look = new StandLook
        {
            Key = "d4c", Head = HeadStyle.Ears, Body = new Color(0.4f, 0.55f, 0.85f),
            Glow = new Color(0.8f, 0.85f, 1f), Accent = new Color(0.9f, 0.9f, 0.95f),
            Detail = new Color(0.9f, 0.3f, 0.45f), Eye = new Color(0.95f, 0.95f, 0.5f)
        };
    }
}
