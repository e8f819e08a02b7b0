/*
 * Card for Sticky Fingers: Stats raises movement speed, and GetStats builds the card text. The
 * speed line is built from the same constant, so the effect and its text match.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class StickyFingersCard : StandCard<StickyFingersStand>
    {
        public const string CardTitle = "Sticky Fingers";
        private const float SpeedBonus = 1.1f;
        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.movementSpeed = SpeedBonus;
        }

        protected override string GetDescription() => "Bucciarati's Stand. Puts zippers on anything.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.ColdBlue;

        protected override CardInfoStat[] GetStats()
        {
            // The Q, E and R labels follow the order of the stand's abilities: Zipper, Zipper
            // punch and Hide in a zipper. Their wording is separate text kept by hand.
            return new[]
            {
                CardArt.Stat(true, "Movement speed", Pct(SpeedBonus)),
                Slot("Block", "ARI barrage"),
                Slot("Q", "Zipper (teleport)"),
                Slot("E", "Zipper punch"),
                Slot("R", "Hide in a zipper"),
            };
        }
    }
}
