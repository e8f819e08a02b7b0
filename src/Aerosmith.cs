/*
 * Defines the Aerosmith card and the stand it grants. The card sets the gun damage stat and lists
 * the block move and three abilities. The stand fills those slots with projectile volleys and
 * lunges, plus a radar dash whose availability depends on an enemy being in range. Unlike the
 * barrage stands, its block move and strafing run fire repeated volleys along the current aim.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class AerosmithCard : StandCard<AerosmithStand>
    {
        public const string CardTitle = "Aerosmith";
        /// <summary>
        /// Stats applies this constant and GetStats formats it with Pct, so the card text follows
        /// any change to it.
        /// </summary>
        private const float DamageBonus = 1.1f;

        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "Narancia's Stand. A tiny fighter plane: machine gun, bomb, CO2 radar. Your gun stays out.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DestructiveRed;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                Slot("Block", "Machine-gun burst"),
                Slot("Q", "CO2 radar (homing)"),
                Slot("E", "Bomb"),
                Slot("R", "Strafing run")
            };
        }
    }

    /// <summary>Aerosmith (Narancia): a tiny plane with a machine gun, bombs and a CO2
    /// radar; its user's gun stays out.</summary>
    public class AerosmithStand : Stand
    {
        /// <summary>
        /// Used both for the EnemyWithin condition passed to AddAbility and for the NearestEnemy
        /// search inside the ability. Keeping them equal makes the condition and the search cover
        /// the same radius.
        /// </summary>
        private const float RadarRange = 25f;

        public override string CardTitle => "Aerosmith";
        public override StandLook Look => look;
        public override string Cry => "VOLARE VIA";
        protected override float BodyScale => 0.7f;
        public override bool HolstersGun => false;

        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            // Five volleys go out 0.05 s apart. AimDir is read on each repeat, so the burst
            // follows the aim as it moves rather than the block direction.
            Repeat(5, 0.05f, () => Volley(ProjectileKind.Bearing, AimDir(), 6f));
        }

        protected override void DefineAbilities()
        {
            AddAbility("CO2 radar", 9f, dir =>
            {
                var target = NearestEnemy(RadarRange);
                // The direction is recomputed toward the target, so the lunge and the four tracers
                // head at the enemy whatever direction the key was pressed in.
                var to = ((Vector2)target.transform.position - Pos).normalized;
                StandNet.SendRing(target.transform.position, new Color(0.4f, 1f, 0.5f, 0.8f), 0.3f, 2.5f, 0.6f, false);
                Shout("CO2 DETECTED");
                Lunge(to);
                Volley(ProjectileKind.Tracer, to, 30f, 4);
            }, EnemyWithin(RadarRange));
            AddAbility("Bomb", 8f, dir =>
            {
                Lunge(dir);
                Volley(ProjectileKind.AirBomb, dir, 0f, 1);
            });
            AddAbility("Strafing run", 12f, dir =>
            {
                Shout("VOLARE VIA!");
                StandNet.SendPush(player, dir * 26f + Vector2.up * 4f, 0.35f);
                // Ten volleys go out 0.05 s apart, each re-aimed with AimDir, while the push sent
                // above carries the player forward and up.
                Repeat(10, 0.05f, () => Volley(ProjectileKind.Bearing, AimDir(), 14f));
            });
        }

        private static readonly StandLook look = new StandLook
        {
            Key = "aerosmith", Head = HeadStyle.Plain, Body = new Color(0.45f, 0.7f, 0.55f),
            Glow = new Color(0.8f, 1f, 0.85f), Accent = new Color(0.95f, 0.55f, 0.2f),
            Detail = new Color(0.9f, 0.9f, 0.95f), Eye = new Color(0.3f, 0.8f, 1f)
        };
    }
}
