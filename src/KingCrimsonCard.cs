/*
 * Describes the card that grants King Crimson. Applying it sets the gun's damage to 1.1, which the
 * stat lines show through Pct(DamageBonus), and the other overrides give the title, description,
 * rare rarity, red theme and ability lines.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class KingCrimsonCard : StandCard<KingCrimsonStand>
    {
        public const string CardTitle = "King Crimson";

        protected override string Title => CardTitle;

        private const float DamageBonus = 1.1f;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            gun.damage = DamageBonus;
        }

        protected override string GetDescription()
        {
            return "Diavolo's Stand. Only the results remain. Erased time skips stopped time too.";
        }

        protected override CardInfo.Rarity GetRarity()
        {
            return CardInfo.Rarity.Rare;
        }

        protected override CardThemeColor.CardThemeColorType GetTheme()
        {
            return CardThemeColor.CardThemeColorType.DestructiveRed;
        }

        protected override CardInfoStat[] GetStats()
        {
            // The Q line is built from KingCrimsonStand.EraseTime formatted with "0.#". The
            // current 2.5 reads "Erase time 2.5s", and a whole value such as 3 would read "3s".
            return new[]
            {
                CardArt.Stat(positive: true, "Damage", Pct(DamageBonus)),
                Slot("Block", "Devastating chop"),
                Slot("Q", "Erase time " + KingCrimsonStand.EraseTime.ToString("0.#") + "s"),
                Slot("E", "Epitaph"),
                Slot("R", "Behind you")
            };
        }
    }
}
