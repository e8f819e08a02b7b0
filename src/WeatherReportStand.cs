/*
 * A rare card and stand: the card multiplies health and damage by 1.10, and the stand answers
 * block with a barrage and has three weather abilities. Lightning strikes and stuns the nearest
 * enemy within BoltRange, Heavy Weather slows every enemy within WeatherRange, and Gale pushes
 * everyone within GaleRange outward and then erases bullets around the user. The three range
 * constants drive both the enemy searches and the ring sizes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    public class WeatherReportCard : StandCard<WeatherReportStand>
    {
        public const string CardTitle = "Weather Report";
        protected override string Title => CardTitle;
        private const float HealthBonus = 1.10f;
        private const float DamageBonus = 1.10f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "Weather's Stand. Rain, wind and lightning answer to it.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.ColdBlue;

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                Slot("Block", "ORA barrage"),
                Slot("Q", "Lightning"),
                Slot("E", "Heavy Weather (slow)"),
                Slot("R", "Gale (blows away)"),
            };
    }

    public class WeatherReportStand : Stand
    {
        public override string CardTitle => "Weather Report";
        private static readonly StandLook look = new StandLook
        {
            Key = "weather_report",
            Head = HeadStyle.Helmet,
            Body = new Color(0.9f, 0.93f, 0.97f),
            Glow = new Color(0.8f, 0.92f, 1f),
            Accent = new Color(0.35f, 0.55f, 0.85f),
            Detail = new Color(1f, 0.9f, 0.4f),
            Eye = new Color(0.4f, 0.7f, 1f),
        };
        public override StandLook Look => look;
        /// <summary>
        /// The same pale blue is written again as the lightning colour below, so keeping the two
        /// equal means editing both.
        /// </summary>
        protected override Color CryColor => new Color(0.75f, 0.9f, 1f);

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 6f, 22f, 3.2f, 60f);
        }

        private const float BoltRange = 18f;
        private const float WeatherRange = 14f;
        private const float GaleRange = 6f;

        protected override void DefineAbilities()
        {
            AddAbility("Lightning", 7f, dir =>
            {
                // Reads the target at the same BoltRange given to EnemyWithin as the ability's
                // last argument.
                var target = NearestEnemy(BoltRange);
                Lunge(dir);
                StandNet.SendLightning(target.transform.position,
                    new Color(0.75f, 0.9f, 1f));
                Hit(target, Vector2.down, 32f);
                StandNet.SendStun(target, 0.4f);
            }, EnemyWithin(BoltRange));
            AddAbility("Heavy Weather", 18f, dir =>
            {
                Shout("HEAVY WEATHER");
                // The ring is sized by Reach(WeatherRange) while the slow uses the raw
                // WeatherRange, so the two only match if Reach leaves the value unchanged.
                Ring(Pos, 0.5f, Reach(WeatherRange), 0.8f);
                // Slow on everyone caught in the storm
                foreach (var e in EnemiesWithin(WeatherRange))
                    StandNet.SendSlow(e, 0.9f);
            });
            AddAbility("Gale", 12f, dir =>
            {
                Shout("WEATHER REPORT");
                Ring(Pos, 0.5f, Reach(GaleRange), 0.4f);
                // Loops over a fresh copy of the enemy list rather than over the returned list
                // itself.
                foreach (var e in new List<Player>(EnemiesWithin(GaleRange)))
                {
                    // An enemy exactly at Pos gives a zero vector, which Unity normalizes to zero,
                    // so that enemy gets only the push of 8 upward.
                    Vector2 away = ((Vector2)e.transform.position - Pos).normalized;
                    StandNet.SendPush(e, away * 40f + Vector2.up * 8f, 0.3f);
                }
                StandNet.SendEraseBullets(player, Pos, dir, Reach(GaleRange), 180f);
            });
        }
    }
}
