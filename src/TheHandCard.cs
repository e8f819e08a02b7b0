/*
 * Card for The Hand: Stats raises health, and GetStats builds the card text. The health line comes
 * from the same constant, while the Block, Q, E and R labels are fixed strings for the swipe and
 * the three abilities.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TheHandCard : StandCard<TheHandStand>
    {
        public const string CardTitle = "The Hand";
        private const float HealthBonus = 1.15f;
        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
        }

        protected override string GetDescription() => "Okuyasu's Stand. Its right hand erases space itself.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;

        protected override CardInfoStat[] GetStats()
        {
            // The labels follow the order in which TheHandStand adds Pull, Erase dash and Erase
            // all around.
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                Slot("Block", "Swipe, erases bullets"),
                Slot("Q", "Pull an enemy"),
                Slot("E", "Erase dash"),
                Slot("R", "Erase all around"),
            };
        }
    }
}
