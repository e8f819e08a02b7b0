/*
 * Pairs a movement-speed card with a fast, many-hit Stand. Overrides of BarrageHits, HitInterval
 * and StrikeSprite change how its barrages run and look, and the block move is a barrage at
 * RapierReach. The abilities buff the user's speed, fire one blade projectile, or strike and push
 * away every enemy close around the user while erasing enemy bullets.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    // Silver Chariot — Polnareff's Stand. A small knight whose rapier is absurdly fast.
    // A Requiem Arrow evolves it.
    public class SilverChariotCard : StandCard<SilverChariotStand>
    {
        public const string CardTitle = "Silver Chariot";
        /// <summary>
        /// Feeds both the movementSpeed modifier and the card's stat line.
        /// </summary>
        const float SpeedBonus = 1.1f;

        protected override string Title => CardTitle;
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.movementSpeed = SpeedBonus;
        }
        protected override string GetDescription() => "Polnareff's Stand. A knight with a lightning-fast rapier. A Requiem Arrow evolves it.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Movement speed", Pct(SpeedBonus)),
            Slot("Block", "Rapier flurry"),
            Slot("Q", "Armor Off (speed)"),
            Slot("E", "Rapier launch"),
            Slot("R", "Whirlwind"),
        };
    }

    public class SilverChariotStand : Stand
    {
        /// <summary>
        /// Used as the reach argument of the block barrage.
        /// </summary>
        public const float RapierReach = 4.5f;

        static readonly StandLook look = new StandLook
        {
            Key = "silver_chariot", Head = HeadStyle.Plume, Body = new Color(0.78f, 0.82f, 0.9f),
            Glow = new Color(0.95f, 0.97f, 1f), Accent = new Color(0.6f, 0.65f, 0.75f),
            Detail = new Color(0.85f, 0.75f, 0.3f), Eye = new Color(0.3f, 0.6f, 1f),
        };

        public override string CardTitle => "Silver Chariot";
        public override StandLook Look => look;
        public override string Cry => "HORA";
        /// <summary>
        /// These override the base values for this Stand's barrage hit count and spacing.
        /// </summary>
        public override int BarrageHits => 8;
        public override float HitInterval => 0.07f;
        protected override Sprite StrikeSprite { get { return StandSprites.Rapier(); } }

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 6f, 14f, RapierReach, 20f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Armor Off", 18f,
                delegate (Vector2 dir)
                {
                    Ring(Pos, 0.5f, 3f, 0.4f, false);
                    Shout("ARMOR OFF!");
                    StandNet.SendSpeed(player, 1.6f, 5f);
                });

            AddAbility("Rapier launch", 8f,
                delegate (Vector2 dir) { Lunge(dir); Volley(ProjectileKind.Blade, dir, 0f, 1); });

            AddAbility("Whirlwind", 10f,
                delegate (Vector2 dir)
                {
                    Ring(Pos, 0.5f, 3.8f, 0.35f, false);
                    Shout("HORA HORA HORA!");
                    foreach (Player h in EnemiesWithin(3.5f))
                    {
                        // Each enemy is pushed away from the user along its own bearing. An enemy
                        // at (2, 0) from the user gets direction (1, 0) and push (14, 4). An enemy
                        // exactly on the user gets a zero direction and only the upward part of
                        // the push.
                        Vector2 outDir = ((Vector2)h.transform.position - Pos).normalized;
                        Hit(h, outDir, 20f);
                        StandNet.SendPush(h, outDir * 14f + Vector2.up * 4f, 0.15f);
                    }
                    // The spinning blade also clears enemy bullets around the user.
                    StandNet.SendEraseBullets(player, Pos, dir, 4f * SizeScale, 180f);
                });
        }
    }
}
