/*
 * Defines the item cards that give, evolve or remove a player's Stand card, and the Arrows helper
 * that carries out those changes. Each card's OnAddCard hands Arrows a pick delegate for the card
 * to add and a remove delegate for the card to take away. Arrows runs them on the host in a
 * delayed coroutine, after counting copies of the triggering card so that each copy acts only
 * once. Evolve also upgrades Stand components flagged keepWithoutCard directly, and Rokakaka
 * destroys them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnboundLib;
using UnboundLib.Cards;
using UnityEngine;

namespace BizarreJoJoStands
{
    public class StandArrowCard : CustomCard
    {
        public const string CardTitle = "Stand Arrow";
        /// <summary>
        /// This health multiplier is applied in SetupCard and shown on the card as "+10%" by
        /// CardArt.Percent.
        /// </summary>
        private const float HealthBonus = 1.1f;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = true;
            statModifiers.health = HealthBonus;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // The pick runs later inside the coroutine, so CanAwaken and the random choice see the
            // player's cards as they are then. When either yields nothing, no card is added,
            // though this copy still counts as handled.
            Arrows.Grant(player, CardTitle, () =>
            {
                if (!StandRegistry.CanAwaken(player)) return null;
                var e = StandRegistry.RandomBase(player);
                return e == null ? null : e.Card;
            }, null);
        }

        protected override string GetTitle() => CardTitle;
        protected override string GetDescription() => "Pierced by the Arrow, you awaken a random Stand.";
        protected override GameObject GetCardArt() => CardArt.Get("stand_arrow_cardart.png");
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Stand", "random"),
            CardArt.Stat(true, "Health", CardArt.Percent(HealthBonus)),
        };
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.FirepowerYellow;
        public override string GetModName() => "Bizarre JoJo Stands";
    }

    public class RequiemArrowCard : CustomCard
    {
        public const string CardTitle = "Requiem Arrow";

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = true;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Moves the Stand found by StandRegistry.Evolvable one step along the
            // StandRegistry.Evolutions chain.
            Arrows.Evolve(player, CardTitle, StandRegistry.Evolutions);
        }

        protected override string GetTitle() => CardTitle;
        protected override string GetDescription() => "Your Stand pierces itself with the Arrow and evolves into its next form.";
        protected override GameObject GetCardArt() => CardArt.Get("requiem_arrow_cardart.png");
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Stand", "evolves one step"),
            CardArt.Stat(true, "e.g. Echoes", "Act 1 > 2 > 3"),
        };
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;
        public override string GetModName() => "Bizarre JoJo Stands";
    }

    public class SaintsCorpsePartCard : CustomCard
    {
        public const string CardTitle = "Saint's Corpse Part";
        private const float HealthBonus = 1.2f;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = true;
            // This 1.2 health multiplier is shown as "+20%".
            statModifiers.health = HealthBonus;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            Arrows.Evolve(player, CardTitle, StandRegistry.CorpseEvolutions);
        }

        protected override string GetTitle() => CardTitle;
        protected override string GetDescription() => "A relic of the Saint. Fused with it, a Stand goes beyond: The World, Tusk or D4C.";
        protected override GameObject GetCardArt() => CardArt.Get("saints_corpse_part_cardart.png");
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Stand", "evolves one step"),
            CardArt.Stat(true, "e.g. Tusk", "Act 1 > 2 > 3 > 4"),
            CardArt.Stat(true, "Health", CardArt.Percent(HealthBonus)),
        };
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        public override string GetModName() => "Bizarre JoJo Stands";
    }

    public class RokakakaCard : CustomCard
    {
        public const string CardTitle = "Rokakaka";
        private const float HealthBonus = 1.2f;

        public override void SetupCard(CardInfo cardInfo, Gun gun, ApplyCardStats cardStats,
            CharacterStatModifiers statModifiers, Block block)
        {
            cardInfo.allowMultiple = true;
            statModifiers.health = HealthBonus;
        }

        public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data,
            HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats)
        {
            // Nothing is added; the remove delegate drops the card of the player's current Stand,
            // if StandOf finds one.
            Arrows.Grant(player, CardTitle,
                () => null,
                () => { var e = StandRegistry.StandOf(player); return e == null ? null : e.Card; });
            // Stand components marked keepWithoutCard are not tied to a card, so they are
            // destroyed here directly; this runs wherever OnAddCard runs, not only on the host.
            foreach (var s in player.GetComponents<Stand>())
                if (s.keepWithoutCard) UnityEngine.Object.Destroy(s);
        }

        protected override string GetTitle() => CardTitle;
        protected override string GetDescription() => "The fruit of equivalent exchange. Eating it takes your Stand away.";
        protected override GameObject GetCardArt() => CardArt.Get("rokakaka_cardart.png");
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Uncommon;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Health", CardArt.Percent(HealthBonus)),
            CardArt.Stat(false, "Stand", "removed"),
        };
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.NatureBrown;
        public override string GetModName() => "Bizarre JoJo Stands";
    }

    internal static class Arrows
    {
        // Per player and card title: how many copies have already been handled.
        private static readonly Dictionary<string, int> spent = new Dictionary<string, int>();

        /// <summary>
        /// Must run before a new game's first picks, or stale counts would be compared against the
        /// fresh, smaller card totals.
        /// </summary>
        public static void ResetSpent() { spent.Clear(); }

        public static void Evolve(Player player, string title, Dictionary<string, string> chain)
        {
            // Shared by the two delegates: pick stores the Stand it evolves, and remove then
            // returns that Stand's card. This relies on GrantLater calling pick before remove.
            StandRegistry.Entry from = null;
            Grant(player, title,
                () =>
                {
                    from = StandRegistry.Evolvable(player, chain);
                    // chain maps a Stand title to the title of its next form; Find looks up that
                    // form to get its card.
                    return from == null ? null : StandRegistry.Find(chain[from.Title]).Card;
                },
                () => from == null ? null : from.Card);
            // Component-only Stands (keepWithoutCard) are evolved on the spot. The first one whose
            // next form is enabled and registered is replaced by that form's component, and then
            // the loop stops.
            foreach (var s in player.GetComponents<Stand>())
                if (s.keepWithoutCard &&
                    chain.TryGetValue(s.CardTitle, out var next) && StandConfig.Enabled(next))
                {
                    var entry = StandRegistry.Find(next);
                    if (entry == null) continue;
                    UnityEngine.Object.Destroy(s);
                    // The new component is also flagged keepWithoutCard, so a later Requiem Arrow
                    // or Rokakaka can still find it.
                    var evolved = (Stand)player.gameObject.AddComponent(entry.StandType);
                    evolved.keepWithoutCard = true;
                    Debug.Log("[JoJo] player " + player.playerID + "'s " + s.CardTitle + " evolved into " + next + " (debug Stand)");
                    return;
                }
        }

        // pick returns the card to add; remove (may be null) returns the card to take away.
        public static void Grant(Player player, string title, Func<CardInfo> pick, Func<CardInfo> remove)
        {
            // Host-authoritative granting only.
            if (Plugin.Instance == null || (!PhotonNetwork.OfflineMode && !PhotonNetwork.IsMasterClient)) return;
            // The coroutine runs on the plugin object, so it depends on Plugin.Instance being set
            // in Plugin.Awake.
            Plugin.Instance.StartCoroutine(GrantLater(player, title, pick, remove));
        }

        private static IEnumerator GrantLater(Player player, string title, Func<CardInfo> pick, Func<CardInfo> remove)
        {
            // Let the pick's own AddCardToPlayer finish first.
            yield return new WaitForSeconds(0.2f);
            if (player == null) yield break;
            // Counts every copy of the triggering card among the player's current cards, matching
            // cards by name.
            int count = 0;
            if (player.data.currentCards != null)
                foreach (var c in player.data.currentCards)
                    if (c != null && c.cardName == title) count++;
            string key = player.playerID + "|" + title;
            spent.TryGetValue(key, out int seenCount);
            // Example: the first copy gives count 1 against a stored 0, so it is handled and 1 is
            // stored. Another call while the player still holds one copy finds 1 <= 1 and stops.
            // If copies were removed, storing the lower count lets the next new copy be handled
            // again.
            if (count <= seenCount)
            {
                // This copy was already handled.
                spent[key] = count;
                yield break;
            }
            spent[key] = count;
            // Both delegates are called even when pick returns null, which is how a Rokakaka still
            // removes the Stand.
            var card = pick();
            var drop = remove == null ? null : remove();
            if (drop != null)
            {
                ModdingUtils.Utils.Cards.instance.RemoveCardFromPlayer(
                    player, drop, ModdingUtils.Utils.Cards.SelectionType.All, true);
                Debug.Log("[JoJo] player " + player.playerID + " lost " + drop.cardName);
                // The pause gives the removal time to finish before a new card is added. The
                // player may be gone afterwards, hence the second null check.
                yield return new WaitForSeconds(0.3f);
                if (player == null) yield break;
            }
            if (card == null) yield break;
            ModdingUtils.Utils.Cards.instance.AddCardToPlayer(player, card, false, "", 2f, 0f, true);
            Debug.Log("[JoJo] player " + player.playerID + " awakened " + card.cardName);
        }
    }
}
