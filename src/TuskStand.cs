/*
 * The final Tusk card and stand, Act 4: the card gives no damage bonus, only a shorter block
 * cooldown, and the stand keeps Act 3's wormhole and nail burst while its Q becomes Infinite
 * Rotation, a ring and shout followed by a spin nail volley. Its block volley is the widest of the
 * acts.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TuskCard : StandCard<TuskStand>
    {
        public const string CardTitle = "Tusk Act 4";
        protected override string Title => CardTitle;
        /// <summary>
        /// Art is looked up by tusk, which matches the Look key below rather than the card title.
        /// </summary>
        protected override string ArtKey => "tusk";
        private const float BlockCooldown = 0.85f; // rapid-fire Block

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            // The value 0.85 matches the -15% text in GetStats only by hand; that text is not
            // derived from the constant.
            block.cdMultiplier = BlockCooldown;
        }

        protected override string GetDescription()
        {
            return "Johnny's Stand at its final Act, awakened by the Saint's corpse. The infinite rotation.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;

        protected override CardInfoStat[] GetStats() =>
            new CardInfoStat[]
            {
                CardArt.Stat(true, "Block cooldown", "-15%"),
                Slot("Block", "Nail shot"),
                Slot("Q", "Infinite Rotation"),
                Slot("E", "Wormhole (teleport)"),
                Slot("R", "Nail burst"),
            };
    }

    public class TuskStand : Stand
    {
        public override string CardTitle => "Tusk Act 4";
        private static readonly StandLook look = new StandLook
        {
            Key = "tusk",
            Head = HeadStyle.Helmet,
            Body = new Color(0.95f, 0.70f, 0.85f),
            Glow = new Color(1f, 0.85f, 0.95f),
            Accent = new Color(0.55f, 0.35f, 0.75f),
            Detail = new Color(1f, 0.85f, 0.40f),
            Eye = new Color(0.40f, 0.90f, 1f),
        };
        public override StandLook Look => look;
        protected override float BodyScale => 0.80f;

        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            // Five nails over 25 on each block, up from Act 3's four over 18.
            Volley(ProjectileKind.Nail, dir, 25f, 5);
        }

        protected override void DefineAbilities()
        {
            // A cooldown of 18, the longest among the Tusk abilities.
            AddAbility("Infinite Rotation", 18f, dir =>
            {
                Ring(Pos, 0.4f, 3f, 0.4f);
                Shout("INFINITE ROTATION!");
                // Uses Volley's default spread and count for the spin nail, unlike the explicit
                // nail volleys.
                Volley(ProjectileKind.SpinNail, dir);
            });
            AddAbility("Wormhole", 8f, dir =>
            {
                // The same 9-unit through-wall search as Act 3; if no point is found, there is no
                // shout and no teleport.
                var point = StandPhysics.FurthestClear(player, dir, 9f, throughWalls: true);
                if (!point.HasValue) return;
                Shout("ACT 3!");
                Teleport(point.Value);
            });
            AddAbility("Nail burst", 7f, dir =>
            {
                Lunge(dir);
                Repeat(3, 0.15f, () => Volley(ProjectileKind.Nail, AimDir(), 10f, 3));
            });
        }
    }
}
