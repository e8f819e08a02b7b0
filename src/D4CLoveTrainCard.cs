/*
 * Defines the D4C Love Train stand card. Taking it multiplies the player's health by 1.25 and
 * block cooldown by 0.85, and the card face lists these two stats along with the stand's four
 * ability slots.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class D4CLoveTrainCard : StandCard<D4CLoveTrainStand>
    {
        public const string CardTitle = "D4C Love Train";
        /// <summary>
        /// A factor on health: 1.25 turns 100 into 125.
        /// </summary>
        private const float HealthBonus = 1.25f;
        /// <summary>
        /// 0.85 cuts block cooldown by 15%, shown on the card as "-15%".
        /// </summary>
        private const float BlockCooldown = 0.85f;

        protected override string Title => CardTitle;

        /// <summary>
        /// Sets the card's own modifier components, which hold factors rather than the player's
        /// values.
        /// </summary>
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            block.cdMultiplier = BlockCooldown;
        }

        protected override string GetDescription()
        {
            return "D4C with the Saint's corpse. Misfortune meant for you falls on someone else.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;

        /// <summary>
        /// The block cooldown text is written by hand and must change together with BlockCooldown.
        /// The Love Train label takes its seconds from TrainTime, with at most one decimal.
        /// </summary>
        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Block cooldown", "-15%"),
                Slot("Block", "DOJAAA barrage"),
                Slot("Q", "Dimension swap"),
                Slot("E", "Love Train " + D4CLoveTrainStand.TrainTime.ToString("0.#") + "s"),
                Slot("R", "Spears of light")
            };
        }
    }
}
