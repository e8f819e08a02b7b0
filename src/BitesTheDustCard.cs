/*
 * Describes the card that grants the Bites the Dust stand. Applying it sets the block cooldown
 * multiplier to 0.8 and the health stat to 1.15, and its overrides supply the title, art key,
 * description, rare rarity, pink theme and stat lines the card shows.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class BitesTheDustCard : StandCard<BitesTheDustStand>
    {
        /// <summary>
        /// Holds the same text as BitesTheDustStand.CardTitle, which repeats it as a literal rather
        /// than using this constant.
        /// </summary>
        public const string CardTitle = "Killer Queen: Bites the Dust";

        protected override string Title => CardTitle;

        protected override string ArtKey => "bites_the_dust";

        private const float BlockCooldown = 0.8f;
        private const float HealthBonus = 1.15f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            // The stat lines show 0.8 as the fixed text "-20%", so changing BlockCooldown means
            // editing that text too.
            block.cdMultiplier = BlockCooldown;

            statModifiers.health = HealthBonus;
        }

        protected override string GetDescription()
        {
            return "Killer Queen, evolved by the Arrow. Time loops back, and whoever stood too close explodes.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.MagicPink;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(positive: true, "Health", Pct(HealthBonus)),
                CardArt.Stat(positive: true, "Block cooldown", "-20%"),

                Slot("Block", "Touch: plant a bomb"),
                Slot("Q", "Detonate"),
                Slot("E", "Sheer Heart Attack"),
                Slot("R", "Bites the Dust (loop)")
            };
        }
    }
}
