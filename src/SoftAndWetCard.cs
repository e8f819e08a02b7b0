/*
 * Defines only the card: it grants a health modifier and a gun damage modifier, sets its art key
 * and lists the four input slots shown on the card.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    // Soft & Wet — Josuke's Stand. Bubbles: weightless, slow, sticky, and they plunder whatever
    // they touch.
    public class SoftAndWetCard : StandCard<SoftAndWetStand>
    {
        public const string CardTitle = "Soft & Wet";
        const float HealthBonus = 1.1f;
        const float DamageBonus = 1.05f;

        protected override string Title => CardTitle;
        protected override string ArtKey => "soft_and_wet";
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            // Both modifiers come from the constants also shown on the card through Pct, so each
            // label follows its value.
            statModifiers.health = HealthBonus;
            gun.damage = DamageBonus;
        }
        protected override string GetDescription() => "Josuke's Stand (Part 8). Its bubbles plunder whatever they touch.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.DefensiveBlue;
        /// <summary>
        /// Two positive stat lines, one for each modifier set in Stats, come before the slot lines.
        /// </summary>
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Health", Pct(HealthBonus)),
            CardArt.Stat(true, "Damage", Pct(DamageBonus)),
            Slot("Block", "ORA barrage"),
            Slot("Q", "Soap bubbles"),
            Slot("E", "Plunder (Stand + speed)"),
            Slot("R", "Go Beyond (through walls)"),
        };
    }
}
