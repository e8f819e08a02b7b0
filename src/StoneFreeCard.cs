/*
 * Card for Stone Free: Stats raises both health and movement speed, and GetStats builds the card
 * text. Both stat lines are built from the constants below, so changing either keeps the card and
 * the effect in step.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class StoneFreeCard : StandCard<StoneFreeStand>
    {
        public const string CardTitle = "Stone Free";
        private const float HealthBonus = 1.15f;
        private const float SpeedBonus = 1.1f;
        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            statModifiers.movementSpeed = SpeedBonus;
        }

        protected override string GetDescription() => "Jolyne's Stand. Unravels into string.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.ColdBlue;

        protected override CardInfoStat[] GetStats()
        {
            // The Q, E and R entries follow the order in which StoneFreeStand adds String grapple,
            // String net and Unravel.
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Movement speed", Pct(SpeedBonus)),
                Slot("Block", "ORA barrage"),
                Slot("Q", "String grapple"),
                Slot("E", "String net"),
                Slot("R", "Unravel"),
            };
        }
    }
}
