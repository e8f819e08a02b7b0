/*
 * Card for The Emperor: Stats raises gun damage, and GetStats builds the card text. The damage
 * line comes from the same constant, and the Curving bullets length is read from
 * TheEmperorStand.CurveTime, so it shows as "Curving bullets 5s".
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TheEmperorCard : StandCard<TheEmperorStand>
    {
        public const string CardTitle = "The Emperor";
        private const float DamageBonus = 1.15f;
        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }

        protected override string GetDescription() => "Hol Horse's Stand, a gun. Yours stays out, and its bullets bend toward enemies.";

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;

        protected override CardInfoStat[] GetStats()
        {
            // Fixed text describing the passive homing that TheEmperorStand.Update applies to the
            // player's shots.
            return new[]
            {
                CardArt.Stat(true, "Damage", Pct(DamageBonus)),
                CardArt.Stat(true, "Your bullets", "curve a little"),
                Slot("Block", "Quick draw"),
                Slot("Q", "Curving bullets " + TheEmperorStand.CurveTime.ToString("0.#") + "s"),
                Slot("E", "Bullet fan"),
                Slot("R", "Ambush (from behind)"),
            };
        }
    }
}
