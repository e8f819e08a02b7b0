/*
 * Card for Star Platinum: Stats raises health and scales the block cooldown, and GetStats builds
 * the card text. The time-stop length is read from StarPlatinumStand.StopTime, so the card shows
 * "Time stop 2.5s".
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class StarPlatinumCard : StandCard<StarPlatinumStand>
    {
        public const string CardTitle = "Star Platinum";
        private const float HealthBonus = 1.25f;
        /// <summary>
        /// This goes to block.cdMultiplier. The "-15%" on the card is a literal, so it won't follow
        /// a change here, unlike the health line built with Pct.
        /// </summary>
        private const float BlockCooldown = 0.85f;
        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            block.cdMultiplier = BlockCooldown;
        }

        protected override string GetDescription() => "Jotaro's Stand. Unmatched speed and precision.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.ColdBlue;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Block cooldown", "-15%"),
                Slot("Block", "ORA barrage"),
                Slot("Q", "Time stop " + StarPlatinumStand.StopTime.ToString("0.#") + "s"),
                Slot("E", "Star Finger"),
                Slot("R", "Ball bearings"),
            };
        }
    }
}
