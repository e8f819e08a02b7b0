/*
 * Turns copies of the five Stand stat cards into numbers. Grade counts a player's copies of a
 * title, capped at four, and the multiplier methods combine the Power, Speed, Range and Precision
 * grades with config multipliers into damage, cooldown, reach and crit values. StandStatCard is
 * the shared base for the five cards, which differ only in index, effect text and, for Durability,
 * direct stat changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnboundLib;
using UnboundLib.Cards;

namespace BizarreJoJoStands
{
    // Stand improvement cards: each can be taken up to four times and raises the held
    // Stand's rating a letter a step (E up to A). Damage, ability cooldowns, ability
    // reach and crit chance read the Stand's grade.
    public static class StandStats
    {
        public const int MaxGrade = 4;
        public const float PowerPerGrade = 0.20f;
        public const float SpeedPerGrade = 0.85f;  // cooldown mult; lower = faster (E -> A lands at 0.52)
        public const float RangePerGrade = 0.20f;
        public const float CritPerGrade = 0.15f;   // chance of double damage per grade

        public static readonly string[] Titles = { "Stand Power", "Stand Speed", "Stand Range", "Stand Durability", "Stand Precision" };

        public static int Grade(Player p, string title)
        {
            int n = 0;
            if (p != null && p.data.currentCards != null)
                foreach (var c in p.data.currentCards)
                    if (c != null && c.cardName == title) n++;
            // The player's card list is the only stored state; a fifth copy still grades as 4,
            // which is A.
            return Mathf.Min(n, MaxGrade);
        }

        public static bool IsStatCard(CardInfo card) => card != null && Array.IndexOf(Titles, card.cardName) >= 0;

        /// <summary>
        /// Linear in grade: Power grade 2 gives (1 + 0.4) × the config multiplier.
        /// </summary>
        public static float DamageMult(Player p) => (1f + PowerPerGrade * Grade(p, Titles[0])) * StandConfig.DamageMult;
        /// <summary>
        /// Compounding rather than linear: grade 2 gives 0.85² = 0.7225 before the config
        /// multiplier.
        /// </summary>
        public static float CooldownMult(Player p) => Mathf.Pow(SpeedPerGrade, Grade(p, Titles[1])) * StandConfig.CooldownMult;
        public static float RangeMult(Player p) => 1f + RangePerGrade * Grade(p, Titles[2]);
        /// <summary>
        /// Precision grade 4 gives a 0.6 chance. Durability, index 3, has no multiplier here; its
        /// effect comes from its card's Stats override.
        /// </summary>
        public static float CritChance(Player p) => CritPerGrade * Grade(p, Titles[4]);

        // Stand attack damage, scaled by the gun's damage and Stand Power, with a
        // Precision roll for double damage.
        public static float Damage(Player owner, float baseDamage)
        {
            var gun = owner.data.weaponHandler != null ? owner.data.weaponHandler.gun : null;
            // Gun damage is floored at 0.2 and taken as 1 when there is no gun. Example: base 10,
            // gun damage 1.5, Power grade 1 and config 1 give 10 × 1.5 × 1.2 = 18, or 36 on a
            // crit.
            float d = baseDamage * (gun != null ? Mathf.Max(0.2f, gun.damage) : 1f) * DamageMult(owner);
            if (UnityEngine.Random.value < CritChance(owner)) d *= 2f;
            return d;
        }

        /// <summary>
        /// Grade 0 maps to E and 4 maps to A; grades out of range are clamped first.
        /// </summary>
        public static string GradeLetter(int grade) => "EDCBA".Substring(Mathf.Clamp(grade, 0, MaxGrade), 1);
    }

    public abstract class StandStatCard : CustomCard
    {
        protected abstract int Index { get; }
        protected abstract string Effect { get; }

        protected virtual void Stats(Gun gun, CharacterStatModifiers statModifiers, Block block) { }

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = true;
            // Only Durability overrides Stats. The other cards change no base stats and have an
            // empty OnAddCard; they act only through Grade when a multiplier is computed.
            Stats(gun, statModifiers, block);
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
        }

        protected override string GetTitle() => StandStats.Titles[Index];

        /// <summary>
        /// Substring(6) drops the leading "Stand " from the title, so "Stand Speed" becomes
        /// "speed".
        /// </summary>
        protected override string GetDescription() =>
            "Your Stand's " + StandStats.Titles[Index].Substring(6).ToLower() + " goes up a grade: "
            + "E, D, C, B, A. Only with a Stand.";

        /// <summary>
        /// Example: "Stand Power" loads stand_power_cardart.png.
        /// </summary>
        protected override GameObject GetCardArt() => CardArt.Get(StandStats.Titles[Index].ToLower().Replace(" ", "_") + "_cardart.png");
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;

        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, StandStats.Titles[Index].Substring(6), Effect),
        };

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.MagicPink;
        public override string GetModName() => "Bizarre JoJo Stands";
    }

    public class StandPowerCard : StandStatCard
    {
        protected override int Index => 0;
        protected override string Effect => "+20% Stand damage";
    }

    public class StandSpeedCard : StandStatCard
    {
        protected override int Index => 1;
        protected override string Effect => "-15% ability cooldowns";
    }

    public class StandRangeCard : StandStatCard
    {
        protected override int Index => 2;
        protected override string Effect => "+20% reach and range";
    }

    public class StandDurabilityCard : StandStatCard
    {
        protected override int Index => 3;
        protected override string Effect => "+30% health, -10% block cooldown";
        protected override void Stats(Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = 1.3f;
            block.cdMultiplier = 0.9f;
        }
    }

    public class StandPrecisionCard : StandStatCard
    {
        protected override int Index => 4;
        protected override string Effect => "+15% chance of double-damage hits";
    }
}
