// Stand-in for ModdingUtils' card helpers: adding and removing a player's cards as the game does
// for a pick, the validation functions asked when cards are offered, and hidden cards.
using System;
using System.Collections.Generic;
using UnboundLib.Cards;

namespace ModdingUtils.Utils
{
    public class Cards
    {
        public enum SelectionType { All }

        public static readonly Cards instance = new Cards();
        private readonly List<Func<Player, CardInfo, bool>> validators = new List<Func<Player, CardInfo, bool>>();
        private readonly List<CardInfo> hidden = new List<CardInfo>();

        public void AddCardValidationFunction(Func<Player, CardInfo, bool> function) => validators.Add(function);
        public void AddHiddenCard(CardInfo card) => hidden.Add(card);

        /// <summary>Asked by the host for each card it could offer: a hidden card never is, any
        /// other only when every validation function agrees.</summary>
        public bool PlayerIsAllowedCard(Player player, CardInfo card)
        {
            if (hidden.Contains(card)) return false;
            foreach (var f in validators)
                if (!f(player, card)) return false;
            return true;
        }

        public void AddCardToPlayer(Player player, CardInfo card, bool reassign, string twoLetterCode, float forceDisplay, float forceDisplayDelay, bool addToCardBar)
        {
            player.data.currentCards.Add(card);
            card.GetComponent<ApplyCardStats>().Apply(player, false);
            Custom(card)?.OnAddCard(player, player.data.weaponHandler.gun, player.GetComponentInChildren<GunAmmo>(), player.data,
                player.data.healthHandler, player.GetComponent<Gravity>(), player.data.block, player.data.stats);
        }

        /// <summary>SelectionType.All takes out every copy.</summary>
        public void RemoveCardFromPlayer(Player player, CardInfo card, SelectionType selectType, bool editCardBar)
        {
            while (player.data.currentCards.Remove(card))
            {
                card.GetComponent<ApplyCardStats>().Apply(player, true);
                Custom(card)?.OnRemoveCard(player, player.data.weaponHandler.gun, player.GetComponentInChildren<GunAmmo>(), player.data,
                    player.data.healthHandler, player.GetComponent<Gravity>(), player.data.block, player.data.stats);
            }
        }

        private static CustomCard Custom(CardInfo card) => card.GetComponent<CustomCard>();
    }
}
