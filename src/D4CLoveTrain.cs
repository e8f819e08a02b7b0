using UnityEngine;

namespace BizarreJoJoStands
{
    public class D4CLoveTrainCard : StandCard<D4CLoveTrainStand>
    {
        public const string CardTitle = "D4C Love Train";
        private const float HealthBonus = 1.25f;
        /// <summary>
        /// 0.85 cuts block cooldown by 15%, shown on the card as "-15%".
        /// </summary>
        private const float BlockCooldown = 0.85f;

        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            block.cdMultiplier = BlockCooldown;
        }

        protected override string GetDescription()
        {
            return "D4C with the Saint's corpse. Misfortune meant for you falls on someone else.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Block cooldown", "-15%"),
                Slot("Block", "DOJAAA barrage"),
                Slot("Q", "Dimension swap"),
                Slot("E", "Love Train " + 3f.ToString("0.#") + "s"),
                Slot("R", "Spears of light")
            };
        }
    }

    /// <summary>D4C Love Train: D4C with the Saint's corpse. Misfortune meant for its
    /// user falls on someone else.</summary>
    public class D4CLoveTrainStand : Stand
    {
        public override string CardTitle => "D4C Love Train";
        public override StandLook Look => look;
        public override string Cry => "DOJAAA";

        protected override void DefineAbilities()
        {
            AddAbility("Dimension swap", 12f, dir =>
            {
                var target = NearestEnemy(D4CStand.SwapRange);
                var a = Pos;
                var b = (Vector2)target.transform.position;
                foreach (var spot in new[] { a, b })
                {
                    StandNet.SendRing(spot, new Color(0.9f, 0.3f, 0.45f, 0.8f), 1.6f, 0.2f, 0.4f, false);
                }
                StandNet.SendShout(b + Vector2.up * 2.2f, "DIRTY DEEDS DONE DIRT CHEAP", new Color(0.8f, 0.85f, 1f), 5.5f);
                StandNet.SendMove(player, b);
                StandNet.SendMove(target, a);
            }, () => EnemyWithin(D4CStand.SwapRange));
            AddAbility("Love Train", 22f, dir =>
            {
                Shout("SAINT'S CORPSE CIRCUIT");
                // A shared static is set at each use; the ticks below stop once `until` has
                // passed.
                Misfortune.deflection = 3f;
                var until = Time.time + Misfortune.deflection;
                StandNet.SendPush(player, dir * 22f, 0.35f);
                // Example: 3 / 0.18 = 16.67, so 16 + 1 = 17 ticks, about 3.06 s, which covers the
                // whole window; late ticks return early.
                Repeat((int)(Misfortune.deflection / 0.18f) + 1, 0.18f, () =>
                {
                    if (until < Time.time) return;
                    var enemies = EnemiesWithin(7f);
                    // Only the first enemy found within 7 is marked each tick.
                    if (enemies.Count == 0) return;
                    StandNet.SendRing(enemies[0].transform.position, new Color(0.85f, 0.7f, 1f, 0.8f), 0.9f, 0.15f, 0.3f, false);
                    StandNet.SendShake(enemies[0].transform.position, 0.15f);
                });
            });
            AddAbility("Spears of light", 7f, dir =>
            {
                Lunge(dir);
                Volley(ProjectileKind.Energy, dir, 30f, 7);
            });
        }

        private static readonly StandLook look = new StandLook
        {
            Key = "d4c_love_train", Head = HeadStyle.Ears, Body = new Color(0.6f, 0.4f, 0.85f),
            Glow = new Color(0.8f, 0.8f, 1f), Accent = new Color(0.3f, 0.5f, 0.9f),
            Detail = new Color(0.9f, 0.3f, 0.45f), Eye = new Color(0.95f, 0.95f, 0.5f)
        };
    }
}
