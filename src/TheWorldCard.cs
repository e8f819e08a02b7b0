/*
 * Card for The World: Stats raises both health and gun damage, and GetStats builds the card text.
 * The card adds a fifth slot, T, whose ZA WARUDO duration is read from TheWorldStand.StopTime, so
 * the card follows that constant.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TheWorldCard : StandCard<TheWorldStand>
    {
        public const string CardTitle = "The World";
        /// <summary>
        /// HealthBonus and DamageBonus are separate constants with equal values, so each stat line
        /// and its effect can be changed on its own.
        /// </summary>
        private const float HealthBonus = 1.15f;
        private const float DamageBonus = 1.15f;
        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;

            gun.damage = DamageBonus;
        }

        protected override string GetDescription() => "DIO's Stand. Time itself bows to it.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                Slot("Block", "MUDA barrage"),
                Slot("Q", "Knife throw"),
                Slot("E", "Stopped-time step"),
                Slot("R", "Road roller"),
                Slot("T", "ZA WARUDO " + TheWorldStand.StopTime.ToString("0.#") + "s"),
            };
        }
    }
}
