/*
 * Card for the Spice Girl stand: Stats raises health when the card is taken, and GetStats builds
 * the card text. The health line is built from the same constant, so the effect and its
 * description stay in step.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class SpiceGirlCard : StandCard<SpiceGirlStand>
    {
        public const string CardTitle = "Spice Girl";
        private const float HealthBonus = 1.15f;

        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
        }

        protected override string GetDescription() => "Trish's Stand. Softens whatever it touches; nothing soft can be broken.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;

        protected override CardInfoStat[] GetStats()
        {
            // The Q, E and R entries follow the order in which SpiceGirlStand adds Soften, Soft
            // body and Spring; this text is kept apart from the stand's code.
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                Slot("Block", "WANNABE barrage"),
                Slot("Q", "Soften (bounce away)"),
                Slot("E", "Soft body (-60% damage)"),
                Slot("R", "Spring"),
            };
        }
    }
}
