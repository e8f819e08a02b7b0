using System;
using System.Collections.Generic;
using UnboundLib.Cards;
using UnityEngine;

namespace BizarreJoJoStands
{
    public static class StandRegistry
    {
        // Every registered stand, built at load.
        public static readonly List<Entry> All = new List<Entry>();

        // Card title -> the card it evolves into. Evolution cards are left out of the random
        // base pick.
        public static readonly Dictionary<string, string> Evolutions = new Dictionary<string, string>
        {
            { "Gold Experience", "Gold Experience Requiem" },
            { "Echoes Act 1", "Echoes Act 2" },
            { "Echoes Act 2", "Echoes Act 3" },
            { "Silver Chariot", "Chariot Requiem" },
            { "Killer Queen", "Killer Queen: Bites the Dust" },
            { "Whitesnake", "C-Moon" },
            { "C-Moon", "Made in Heaven" },
        };

        // Corpse evolutions.
        public static readonly Dictionary<string, string> CorpseEvolutions = new Dictionary<string, string>
        {
            { "The World", "The World Over Heaven" },
            { "Tusk Act 1", "Tusk Act 2" },
            { "Tusk Act 2", "Tusk Act 3" },
            { "Tusk Act 3", "Tusk Act 4" },
            { "D4C", "D4C Love Train" },
        };

        /// <summary>
        /// The entry is added to All before the card is built; Card stays null until the build
        /// callback runs, so lookups skip it until then.
        /// </summary>
        public static void Add<TCard, TStand>(string title, bool evolved = false)
            where TCard : StandCard<TStand>
            where TStand : Stand
        {
            var entry = new Entry { Title = title, StandType = typeof(TStand), Evolved = evolved };
            All.Add(entry);
            try
            {
                // A failed config binding only logs; the stand is still registered.
                StandConfig.BindStand(title, evolved);
            }
            catch (Exception e)
            {
                Debug.LogWarning("[JoJo] no on/off setting for " + title + ": " + e.Message);
            }
            CustomCard.BuildCard<TCard>(delegate(CardInfo card)
            {
                entry.Card = card;
                // Stand cards are kept out of the normal draws and handed out through Awakening
                // and evolution.
                Plugin.HideFromPicks(card);
            });
        }

        public static Entry Find(string title)
        {
            return All.Find(delegate(Entry e) { return e.Title == title; });
        }

        public static bool IsStandCard(CardInfo card)
        {
            // Matches by card name, so a card must be named exactly as its registered title.
            return card != null && Find(card.cardName) != null;
        }

        // The first registered stand the player carries.
        public static Entry StandOf(Player p)
        {
            foreach (var e in All) if (Stand.HasCard(p, e.Title)) return e;
            return null;
        }

        public static bool HasAnyStand(Player p)
        {
            return StandOf(p) != null;
        }

        // The held stand whose next card in the chain is registered, enabled and not yet held.
        public static Entry Evolvable(Player p)
        {
            return Evolvable(p, Evolutions);
        }

        public static Entry Evolvable(Player p, Dictionary<string, string> chain)
        {
            foreach (var e in All)
            {
                if (!Stand.HasCard(p, e.Title)) continue;
                if (!chain.TryGetValue(e.Title, out var next)) continue;
                var n = Find(next);
                // The next card must exist, be built and enabled, so a chain step that's disabled
                // makes the stand count as not evolvable.
                if (n != null && n.Card != null && StandConfig.Enabled(next) && !Stand.HasCard(p, next)) return e;
            }
            return null;
        }

        // Rare stands are drawn half as often as the rest.
        private static float Weight(Entry e)
        {
            return e.Card.rarity == CardInfo.Rarity.Rare ? 1f : 2f;
        }

        // A weighted random base stand that is enabled and not yet held.
        public static Entry RandomBase(Player p)
        {
            var pool = All.FindAll(delegate(Entry e)
            {
                return !e.Evolved && e.Card != null && StandConfig.Enabled(e.Title) && !Stand.HasCard(p, e.Title);
            });
            float total = 0f;
            foreach (var e in pool) total += Weight(e);
            // Each entry takes a slice of the roll as wide as its weight; with one Rare and one
            // common, the common wins two thirds of the time.
            float roll = UnityEngine.Random.Range(0f, total);
            foreach (var e in pool)
            {
                roll -= Weight(e);
                if (roll <= 0f) return e;
            }
            // Covers the case where float rounding leaves the roll just above zero; an empty pool
            // gives null.
            return pool.Count > 0 ? pool[pool.Count - 1] : null;
        }

        // Whether Awakening has anything left to give this player. With "multiple stands" off a
        // holder gets nothing more.
        public static bool CanAwaken(Player p)
        {
            if (HasAnyStand(p) && !StandConfig.MultipleStands) return false;
            return All.Exists(delegate(Entry e)
            {
                // Same filter as RandomBase, so Awakening is offered only when a draw can succeed.
                return !e.Evolved && e.Card != null && StandConfig.Enabled(e.Title) && !Stand.HasCard(p, e.Title);
            });
        }

        public class Entry
        {
            public string Title;
            public Type StandType;
            public bool Evolved;
            public CardInfo Card;
        }
    }
}
