/*
 * The third Tusk card and stand: besides damage of 1.10, the card shortens the block cooldown, and
 * the stand's spin dash and rapid nails give way to a wormhole teleport that passes through walls
 * and to a heavier nail burst. Chasing holes now fires three homing nails over 40.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TuskAct3Card : StandCard<TuskAct3Stand>
    {
        public const string CardTitle = "Tusk Act 3";
        protected override string Title => CardTitle;
        private const float DamageBonus = 1.10f;
        private const float BlockCooldown = 0.90f;

        /// <summary>
        /// A cdMultiplier of 0.90 is shown in GetStats as a fixed -10% string, not computed from
        /// BlockCooldown, so changing one means changing the other.
        /// </summary>
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
            block.cdMultiplier = BlockCooldown;
        }

        protected override string GetDescription()
        {
            return "Johnny's Stand, third Act: the holes become wormholes. One more corpse part to Act 4.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[]
            {
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                CardArt.Stat(true, "Block cooldown", "-10%"),
                Slot("Block", "Nail shot"),
                Slot("Q", "Chasing holes"),
                Slot("E", "Wormhole (teleport)"),
                Slot("R", "Nail burst"),
            };
    }

    public class TuskAct3Stand : Stand
    {
        public override string CardTitle => "Tusk Act 3";
        private static readonly StandLook look = new StandLook
        {
            Key = "tusk_act3",
            Head = HeadStyle.Helmet,
            Body = new Color(0.96f, 0.72f, 0.86f),
            Glow = new Color(1f, 0.85f, 0.95f),
            Accent = new Color(0.55f, 0.35f, 0.75f),
            Detail = new Color(1f, 0.85f, 0.40f),
            Eye = new Color(0.40f, 0.85f, 1f),
        };
        public override StandLook Look => look;
        protected override float BodyScale => 0.75f;

        /// <summary>
        /// Block lunges and fires four nails over 18, the widest block volley before Act 4.
        /// </summary>
        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            Volley(ProjectileKind.Nail, dir, 18f, 4);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Chasing holes", 8f, dir =>
            {
                Lunge(dir);
                Volley(ProjectileKind.HomingNail, dir, 40f, 3);
            });
            AddAbility("Wormhole", 8f, dir =>
            {
                // Setting throughWalls to true lets the 9-unit search reach a point beyond walls,
                // unlike The World's step, which passes false; a null result cancels the whole
                // ability.
                var point = StandPhysics.FurthestClear(player, dir, 9f, throughWalls: true);
                if (!point.HasValue) return;
                Shout("ACT 3!");
                Teleport(point.Value);
            });
            AddAbility("Nail burst", 7f, dir =>
            {
                Lunge(dir);
                // Three volleys of three nails, nine in total, each re-aimed through AimDir at the
                // time it fires.
                Repeat(3, 0.15f, () => Volley(ProjectileKind.Nail, AimDir(), 10f, 3));
            });
        }
    }
}
