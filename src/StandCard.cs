/*
 * Generic base for stand cards. A subclass supplies the title and names the Stand component type.
 * SetupCard makes the card single-pick and applies the optional Stats hook. OnAddCard attaches one
 * TStand per player. The art file is looked up by a key derived from the title.
 */
using System;
using UnboundLib;
using UnboundLib.Cards;
using UnityEngine;

namespace BizarreJoJoStands
{
    public abstract class StandCard<TStand> : CustomCard where TStand : Stand
    {
        protected abstract string Title { get; }
        protected virtual void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
        }

        /// <summary>
        /// For example, "Star's Act 3" becomes "star's_act_3", then "stars_act_3", and finally
        /// "stars_act3".
        /// </summary>
        protected virtual string ArtKey => Title.ToLower().Replace(" ", "_").Replace("'", "").Replace(":", "").Replace("_act_", "_act");

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats, CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = false;
            Stats(cardInfo, gun, statModifiers, block);
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            foreach (Stand existing in player.gameObject.GetComponents<Stand>())
            {
                // Only an exact type match blocks adding, so a different stand type on the player
                // does not.
                if (existing.GetType() == typeof(TStand)) return;
            }
            player.gameObject.AddComponent<TStand>();
        }

        public override void OnRemoveCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {

        }

        protected override string GetTitle() => Title;

        protected override GameObject GetCardArt() => CardArt.Get(ArtKey + "_cardart.png");

        public override string GetModName() => "Bizarre JoJo Stands";

        protected static string Pct(float multiplier) => CardArt.Percent(multiplier);

        protected static CardInfoStat Slot(string key, string what)
        {
            // Q, E, R and T map to slots 0–3, which are shown with their configured key labels.
            // Any other key is shown as given.
            int slot = key == "Q" ? 0 : key == "E" ? 1 : key == "R" ? 2 : key == "T" ? 3 : -1;
            return CardArt.Stat(true, slot >= 0 ? StandConfig.KeyLabel(slot) : key, what);
        }
    }
}
