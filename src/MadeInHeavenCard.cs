/*
 * Describes the card that grants Made in Heaven. Applying it sets movement speed to 1.2, which the
 * stat lines show through Pct(SpeedBonus), and the other overrides give the title, description,
 * rare rarity, white theme and ability lines.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class MadeInHeavenCard : StandCard<MadeInHeavenStand>
    {
        /// <summary>
        /// Same text as MadeInHeavenStand.CardTitle, which repeats it as a literal.
        /// </summary>
        public const string CardTitle = "Made in Heaven";

        protected override string Title => CardTitle;

        private const float SpeedBonus = 1.2f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            // Only movement speed is set here; the gun and the block are left unchanged.
            statModifiers.movementSpeed = SpeedBonus;
        }


        protected override string GetDescription()
        {
            return "Pucci's final Stand (Requiem Arrow from C-Moon). Time accelerates for everyone but you.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.TechWhite;
        }

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(positive: true, "Movement speed", Pct(SpeedBonus)),
                Slot("Block", "Blinding dash"),
                Slot("Q", "Accelerate time"),
                Slot("E", "Barrage"),
                Slot("R", "Knife storm")
            };
        }
    }
}
