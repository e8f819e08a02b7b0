/*
 * The second Tusk card and stand: damage rises to 1.10, the block volley widens to 14, and the
 * nail burst is replaced by two homing nails. Rapid nails get a sixth volley, and the spin dash
 * pushes at 32 instead of 30.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TuskAct2Card : StandCard<TuskAct2Stand>
    {
        public const string CardTitle = "Tusk Act 2";
        protected override string Title => CardTitle;
        private const float DamageBonus = 1.10f;

        /// <summary>
        /// Assigns the multiplier directly; Pct(DamageBonus) in GetStats shows the same value, so
        /// the card text tracks it.
        /// </summary>
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "Johnny's Stand, second Act: the holes its nails leave chase their target.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[]
            {
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                Slot("Block", "Nail shot"),
                Slot("Q", "Chasing holes"),
                Slot("E", "Rapid nails"),
                Slot("R", "Spin dash"),
            };
    }

    public class TuskAct2Stand : Stand
    {
        public override string CardTitle => "Tusk Act 2";
        private static readonly StandLook look = new StandLook
        {
            Key = "tusk_act2",
            Head = HeadStyle.Plain,
            Body = new Color(0.97f, 0.76f, 0.88f),
            Glow = new Color(1f, 0.86f, 0.95f),
            Accent = new Color(0.58f, 0.38f, 0.78f),
            Detail = new Color(1f, 0.85f, 0.40f),
            Eye = new Color(0.40f, 0.75f, 0.95f),
        };
        public override StandLook Look => look;
        // Second Act, a little more grown.
        protected override float BodyScale => 0.68f;

        /// <summary>
        /// Block fires three nails over 14, between Act 1's 12 and Act 3's 18.
        /// </summary>
        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            Volley(ProjectileKind.Nail, dir, 14f, 3);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Chasing holes", 8f, dir =>
            {
                Lunge(dir);
                Shout("ACT 2!");
                // Two homing nails over a 30-degree spread. Act 3 fires three over 40.
                Volley(ProjectileKind.HomingNail, dir, 30f, 2);
            });
            AddAbility("Rapid nails", 5f, dir =>
            {
                // Six volleys at 0.08 intervals; AimDir is read for each volley, so the stream can
                // be swept while it fires.
                Repeat(6, 0.08f, () => Volley(ProjectileKind.Nail, AimDir()));
            });
            AddAbility("Spin dash", 6f, dir =>
            {
                Lunge(dir);
                Shout("TUSK!");
                // Moves the user 32 along dir plus 5 upward for 0.25; with a unit dir, the push
                // vector's length is about 32.4.
                StandNet.SendPush(player, dir * 32f + Vector2.up * 5f, 0.25f);
            });
        }
    }
}
