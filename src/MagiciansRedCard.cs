/*
 * Describes the card that grants Magician's Red. Applying it sets the gun's damage to 1.1, which
 * the stat lines show through Pct(DamageBonus), and the other overrides give the title,
 * description, uncommon rarity, red theme and ability lines.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class MagiciansRedCard : StandCard<MagiciansRedStand>
    {
        /// <summary>
        /// Same text as MagiciansRedStand.CardTitle, which repeats it as a literal.
        /// </summary>
        public const string CardTitle = "Magician's Red";

        protected override string Title => CardTitle;

        private const float DamageBonus = 1.1f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "Avdol's Stand. Master of flame.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Uncommon;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }

        protected override CardInfoStat[] GetStats()
        {
            // The ability lines follow the order of DefineAbilities in MagiciansRedStand: Red
            // Bind, then Hurricane Special, then Flame breath.
            return new[]
            {
                CardArt.Stat(positive: true, "Damage", Pct(DamageBonus)),
                Slot("Block", "Crossfire Hurricane"),
                Slot("Q", "Red Bind"),
                Slot("E", "Hurricane Special"),
                Slot("R", "Flame breath")
            };
        }
    }
}
