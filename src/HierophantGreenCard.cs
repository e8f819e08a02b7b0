/*
 * Describes the card that grants Hierophant Green. Applying it sets the block cooldown multiplier
 * to 0.85, and the other overrides give the title, description, uncommon rarity, green theme and
 * ability lines.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class HierophantGreenCard : StandCard<HierophantGreenStand>
    {
        /// <summary>
        /// Same text as HierophantGreenStand.CardTitle, which repeats it as a literal.
        /// </summary>
        public const string CardTitle = "Hierophant Green";

        protected override string Title => CardTitle;

        private const float BlockCooldown = 0.85f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            // The stat lines show 0.85 as the fixed text "-15%", so the two must change together.
            block.cdMultiplier = BlockCooldown;
        }


        protected override string GetDescription()
        {
            return "Kakyoin's Stand. Long range, all emeralds.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.PoisonGreen;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(positive: true, "Block cooldown", "-15%"),
                Slot("Block", "Emerald Splash"),
                Slot("Q", "20m Emerald Splash"),
                Slot("E", "Tentacle bind"),
                Slot("R", "Emerald barrage")
            };
        }
    }
}
