/*
 * The first Tusk card and stand: the card multiplies damage by 1.05, and the stand fires nails on
 * block and has three abilities, a timed nail burst, a rapid nail stream and a spin dash that
 * pushes the user. The later acts follow the same layout with larger numbers.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TuskAct1Card : StandCard<TuskAct1Stand>
    {
        public const string CardTitle = "Tusk Act 1";
        protected override string Title => CardTitle;
        private const float DamageBonus = 1.05f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "Johnny's Stand, first Act: spinning nail bullets. Saint's Corpse Parts awaken its later Acts.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[]
            {
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                Slot("Block", "Nail shot"),
                Slot("Q", "Nail burst"),
                Slot("E", "Rapid nails"),
                Slot("R", "Spin dash"),
            };
    }

    public class TuskAct1Stand : Stand
    {
        public override string CardTitle => "Tusk Act 1";
        private static readonly StandLook look = new StandLook
        {
            Key = "tusk_act1",
            Head = HeadStyle.Plain,
            Body = new Color(0.98f, 0.80f, 0.88f),
            Glow = new Color(1f, 0.88f, 0.95f),
            Accent = new Color(0.60f, 0.40f, 0.80f),
            Detail = new Color(1f, 0.85f, 0.40f),
            Eye = new Color(0.35f, 0.30f, 0.45f),
        };
        public override StandLook Look => look;
        /// <summary>
        /// The smallest body of the four Tusk stands, which scale 0.60, 0.68, 0.75 and 0.80.
        /// </summary>
        protected override float BodyScale => 0.60f;

        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            Volley(ProjectileKind.Nail, dir, 12f, 3);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Nail burst", 7f, dir =>
            {
                Lunge(dir);
                // Each repeat calls AimDir when it fires, so the later volleys follow where the
                // player aims at that moment, not the dir the ability started with; three volleys
                // of two give six nails.
                Repeat(3, 0.15f, () => Volley(ProjectileKind.Nail, AimDir(), 8f, 2));
            });
            AddAbility("Rapid nails", 5f, dir =>
            {
                // Five volleys using Volley's defaults, each one aimed afresh.
                Repeat(5, 0.08f, () => Volley(ProjectileKind.Nail, AimDir()));
            });
            AddAbility("Spin dash", 6f, dir =>
            {
                Lunge(dir);
                Shout("TUSK!");
                // Pushes the user, not an enemy: 30 along the aim plus 5 upward, for 0.25.
                StandNet.SendPush(player, dir * 30f + Vector2.up * 5f, 0.25f);
            });
        }
    }
}
