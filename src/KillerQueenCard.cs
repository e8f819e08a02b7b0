/*
 * Describes the card that grants the base Killer Queen stand. Applying it sets the block cooldown
 * multiplier to 0.85, and the other overrides give the title, description, rare rarity, pink theme
 * and ability lines.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class KillerQueenCard : StandCard<KillerQueenStand>
    {
        public const string CardTitle = "Killer Queen";

        protected override string Title => CardTitle;

        private const float BlockCooldown = 0.85f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            // The stat lines show 0.85 as the fixed text "-15%", so that text must follow any
            // change to BlockCooldown.
            block.cdMultiplier = BlockCooldown;
        }


        protected override string GetDescription()
        {
            return "Kira's Stand. Whatever it touches becomes a bomb. A Requiem Arrow evolves it.";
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
            // The ability lines follow the order in which KillerQueenStand registers its
            // abilities: Detonate, then Sheer Heart Attack, then the ability added by AddThird.
            return new[]
            {
                CardArt.Stat(positive: true, "Block cooldown", "-15%"),
                Slot("Block", "Touch: plant a bomb"),
                Slot("Q", "Detonate"),
                Slot("E", "Sheer Heart Attack"),
                Slot("R", "Stray Cat (air bombs)")
            };
        }
    }
}
