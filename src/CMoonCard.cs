/*
 * Pairs a card with a Stand whose moves launch, lift and pull enemies. The card sets a health
 * modifier and labels four input slots, and the Stand fills those slots with its block punch and
 * three abilities. Each move sends its pushes, slows and stuns to the targets through StandNet,
 * while Ring and Shout draw the visible effects. Each of the three abilities is registered with an
 * EnemyWithin check whose radius matches the range that ability searches.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    // C-Moon — Whitesnake after a Requiem Arrow: gravity around the user turns inside out.
    public class CMoonCard : StandCard<CMoonStand>
    {
        public const string CardTitle = "C-Moon";
        /// <summary>
        /// Assigned to the health modifier in Stats and also formatted on the card through Pct, so
        /// changing this one value keeps the effect and its label in step.
        /// </summary>
        const float HealthBonus = 1.2f;

        protected override string Title => CardTitle;
        protected override string ArtKey => "c_moon";
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
        }
        protected override string GetDescription() => "Whitesnake, evolved by the Arrow. Gravity turns around you. Another arrow brings Made in Heaven.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.PoisonGreen;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Health", Pct(HealthBonus)),
            Slot("Block", "Inversion punch"),
            Slot("Q", "Gravity reversed"),
            Slot("E", "Gravity well"),
            Slot("R", "Inside out"),
        };
    }

    public class CMoonStand : Stand
    {
        static readonly StandLook look = new StandLook
        {
            Key = "c_moon", Head = HeadStyle.Plain, Body = new Color(0.35f, 0.65f, 0.4f),
            Glow = new Color(0.7f, 1f, 0.75f), Accent = new Color(0.1f, 0.15f, 0.12f),
            Detail = new Color(0.9f, 0.95f, 0.85f), Eye = new Color(0.95f, 0.95f, 0.6f),
        };

        public override string CardTitle => "C-Moon";
        public override StandLook Look => look;
        public override string Cry => "C-MOON";

        protected override void OnBlockMove(Vector2 dir)
        {
            // Every player the punch returns is pushed straight up and slowed; players the punch
            // misses get nothing more.
            foreach (Player h in Punch(dir, 25f, 2.8f, 60f, 0f))
            {
                StandNet.SendPush(h, Vector2.up * 30f, 0.3f);
                StandNet.SendSlow(h, 0.6f);
            }
        }

        protected override void DefineAbilities()
        {
            AddAbility("Gravity reversed", 16f,
                delegate (Vector2 dir)
                {
                    Ring(Pos, 12f, 0.5f, 0.6f, false);
                    Shout("GRAVITY REVERSED");
                    // Uses the same 12-unit radius as the ring and the EnemyWithin(12f) check, so
                    // the drawn area matches who is lifted; the push duration is far longer than
                    // the block punch's.
                    foreach (Player h in EnemiesWithin(12f)) StandNet.SendPush(h, Vector2.up * 22f, 1.5f);
                },
                EnemyWithin(12f));

            AddAbility("Gravity well", 12f,
                delegate (Vector2 dir)
                {
                    Ring(Pos, 10f, 0.5f, 0.5f, false);
                    // The pull points toward the user: Pos minus the enemy's position, normalized,
                    // times 26. An enemy at (0, 3) with the user at (0, 0) gets (0, -26), and an
                    // enemy exactly on the user normalizes to zero and is not moved.
                    foreach (Player h in EnemiesWithin(10f))
                        StandNet.SendPush(h, (Pos - (Vector2)h.transform.position).normalized * 26f, 0.35f);
                },
                EnemyWithin(10f));

            AddAbility("Inside out", 14f,
                delegate (Vector2 dir)
                {
                    // Depends on the EnemyWithin(6f) condition registered below, which uses the
                    // same 6-unit range as this search.
                    Player t = NearestEnemy(6f);
                    StandNet.SendRing(t.transform.position, new Color(0.7f, 1f, 0.75f, 0.9f), 2f, 0.3f, 0.4f, true);
                    StandNet.SendShout((Vector2)t.transform.position + Vector2.up * 2f, "INSIDE OUT", new Color(0.75f, 1f, 0.8f), 7f);
                    Hit(t, Vector2.up, 35f);
                    StandNet.SendStun(t, 0.8f);
                },
                EnemyWithin(6f));
        }
    }
}
