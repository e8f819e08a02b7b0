/*
 * Tests for the card layer: which Stand-related cards each player is offered, what picking them
 * does over time, and how Stand picks are weighted. Each test builds players through Host and
 * grants cards with Pick or Give. Host.Wait then advances game time so that delayed effects can
 * land. The checks read StandRegistry, the player's Stand components, max health and StandStats
 * grades. Picks take effect in two steps: the stand card changes first, and the Stand component is
 * swapped later, so the tests use separate waits before each kind of check.
 */
using System.Collections.Generic;
using System.Linq;
using BizarreJoJoStands;
using UnboundLib.Cards;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CardTests : GameTest
    {
        /// <summary>
        /// Offered CardInfos are reduced to their names in the order Host.Offers gives them, so the
        /// ordered comparison in the outside-card test depends on that order.
        /// </summary>
        private static List<string> Offers(Player p) => Host.Offers(p).Select(c => c.cardName).ToList();

        [Fact]
        public void StandArrowAwakensARandomBaseStandAFifthOfASecondLater()
        {
            var p = Host.AddPlayer(0, 0f, 0f);
            Host.Pick(p, "Stand Arrow");
            // The Arrow's health bonus is already in place at pick time, before any Stand exists.
            Assert.Equal(110f, p.data.maxHealth, 3);
            Host.Wait(0.1f);
            // At 0.1 s no Stand has been granted yet, while at 0.3 s one has, so awakening lands
            // between the two waits.
            Assert.Null(StandRegistry.StandOf(p));
            Host.Wait(0.2f);
            var entry = StandRegistry.StandOf(p);
            Assert.False(entry.Evolved);
            // IsType requires the exact type, so the component must be precisely the registry
            // entry's StandType and not a subclass of it.
            Assert.IsType(entry.StandType, p.GetComponent<Stand>());
            Assert.DoesNotContain("Stand Arrow", Offers(p));
        }

        [Fact]
        public void StandArrowIsOfferedToHoldersOnlyWithMultipleStandsAndWhileABaseStandIsLeft()
        {
            var p = WithStand("Star Platinum");
            // With the default single-Stand setting, holding a Stand removes the Arrow from
            // offers.
            Assert.DoesNotContain("Stand Arrow", Offers(p));
            Setting("AllowMultipleStands", "true");
            Assert.Contains("Stand Arrow", Offers(p));
            Host.Pick(p, "Stand Arrow");
            Host.Wait(0.3f);
            // Both Stands exist as separate Stand components on the same player.
            Assert.Equal(2, p.GetComponents<Stand>().Length);
            // Giving every base Stand the player lacks exhausts the pool, so the Arrow has nothing
            // left to award and stops being offered.
            foreach (var e in StandRegistry.All.Where(e => !e.Evolved && !Holds(p, e.Title))) Host.Give(p, e.Card);
            Assert.DoesNotContain("Stand Arrow", Offers(p));
        }

        [Fact]
        public void RareStandsAreDrawnHalfAsOftenAndEvolvedOnesNever()
        {
            var p = Host.AddPlayer(0, 0f, 0f);
            var drawn = StandRegistry.All.ToDictionary(e => e, e => 0);
            // 40000 draws give each base Stand thousands of samples, so the ratio check below is
            // stable; evolved entries must stay at zero.
            for (int i = 0; i < 40000; i++) drawn[StandRegistry.RandomBase(p)]++;
            Assert.All(drawn.Where(d => d.Key.Evolved), d => Assert.Equal(0, d.Value));
            // The grouping only tests whether a card is Rare or not, so Mean(Common) averages
            // every non-Rare base Stand.
            double Mean(CardInfo.Rarity r) => drawn.Where(d => !d.Key.Evolved && (d.Key.Card.rarity == CardInfo.Rarity.Rare) == (r == CardInfo.Rarity.Rare)).Average(d => d.Value);
            // For example, if non-rare Stands average 4000 draws each, rare ones must average
            // between 1600 and 2400.
            Assert.InRange(Mean(CardInfo.Rarity.Rare) / Mean(CardInfo.Rarity.Common), 0.4, 0.6);
        }

        [Fact]
        public void RequiemArrowWalksTheEchoesChainOneStepAPick()
        {
            var p = WithStand("Echoes Act 1");
            foreach (var next in new[] { "Echoes Act 2", "Echoes Act 3" })
            {
                Host.Pick(p, "Requiem Arrow");
                Host.Wait(0.6f);
                // 0.6 s after the pick, the card has moved one act along the chain.
                Assert.True(Holds(p, next));
                // Exactly one stand card is held, so the previous act's card was replaced rather
                // than kept alongside the new one.
                Assert.Single(p.data.currentCards, c => StandRegistry.IsStandCard(c));
                Host.Wait(2f);
                // The component swap lags the card swap, which is why the title is checked only
                // after the extra 2 s.
                Assert.Equal(next, Assert.Single(p.GetComponents<Stand>()).CardTitle);
            }
            // After Act 3 the chain has no further step, so the Arrow is withdrawn.
            Assert.DoesNotContain("Requiem Arrow", Offers(p));
        }

        [Fact]
        public void RequiemArrowIsNotOfferedWhenTheNextFormIsOff()
        {
            var p = WithStand("Killer Queen");
            Assert.Contains("Requiem Arrow", Offers(p));
            Setting("Killer Queen: Bites the Dust", "false");
            // The offer depends on the next form being switched on, not only on the current Stand
            // having one.
            Assert.DoesNotContain("Requiem Arrow", Offers(p));
            // A Star Platinum holder gets no Requiem Arrow either, so holding just any Stand is
            // not enough.
            Assert.DoesNotContain("Requiem Arrow", Offers(WithStand("Star Platinum", 3f)));
        }

        [Fact]
        public void SaintsCorpsePartWalksTuskToActFourWithHealth()
        {
            var p = WithStand("Tusk Act 1");
            foreach (var next in new[] { "Tusk Act 2", "Tusk Act 3", "Tusk Act 4" })
            {
                Host.Pick(p, "Saint's Corpse Part");
                Host.Wait(0.6f);
                Assert.True(Holds(p, next));
            }
            // Each of the three picks multiplies max health by 1.2: 100 → 120 → 144 → 172.8.
            Assert.Equal(100f * 1.2f * 1.2f * 1.2f, p.data.maxHealth, 2);
            Host.Wait(2f);
            Assert.Equal("Tusk Act 4", Assert.Single(p.GetComponents<Stand>()).CardTitle);
            Assert.DoesNotContain("Saint's Corpse Part", Offers(p));
        }

        [Fact]
        public void RokakakaTakesTheStandAway()
        {
            var none = Host.AddPlayer(0, 5f, 0f);
            Assert.DoesNotContain("Rokakaka", Offers(none));
            var p = WithStand("Crazy Diamond");
            Host.Pick(p, "Rokakaka");
            // Max health reads 144 (100 × 1.2 × 1.2) right at the pick, before the Stand is
            // removed.
            Assert.Equal(100f * 1.2f * 1.2f, p.data.maxHealth, 2);
            Host.Wait(0.3f);
            // The card is gone by 0.3 s, but the Stand component is only checked for absence after
            // a further 2 s.
            Assert.False(Holds(p, "Crazy Diamond"));
            Host.Wait(2f);
            Assert.Null(p.GetComponent<Stand>());
        }

        [Fact]
        public void StatCardsRaiseTheirGradeUpToA()
        {
            var none = Host.AddPlayer(0, 5f, 0f);
            Assert.DoesNotContain("Stand Power", Offers(none));
            var p = WithStand("Star Platinum");
            for (int i = 1; i <= 4; i++)
            {
                Assert.Contains("Stand Power", Offers(p));
                Host.Pick(p, "Stand Power");
                // Each pick raises the grade by exactly one, from 1 up to 4.
                Assert.Equal(i, StandStats.Grade(p, "Stand Power"));
            }
            Assert.Equal("A", StandStats.GradeLetter(StandStats.Grade(p, "Stand Power")));
            // Grade 4 reads as A and is the cap, so the card is no longer offered.
            Assert.DoesNotContain("Stand Power", Offers(p));
            // At grade A, Stand Power multiplies damage by 1.8.
            Assert.Equal(1.8f, StandStats.DamageMult(p), 3);
        }

        [Fact]
        public void StatCardsChangeDamageCooldownsReachCritsAndDurability()
        {
            var enemy = Host.AddPlayer(1, 3.3f, 0f);
            var p = WithStand("King Crimson");
            Host.Press(p, "block");
            // Before any stat card the enemy at x 3.3 is untouched by the block attack.
            Assert.Equal(100f, enemy.data.health);
            Host.Give(p, Example.Host.Card("Stand Range"));
            Host.Give(p, Example.Host.Card("Stand Power"));
            Host.Wait(1.3f);
            Host.Press(p, "block");
            // Expected health is 100 − 45 × 1.1 × 1.2 = 40.6, checked to two decimals.
            Assert.Equal(100f - 45f * 1.1f * 1.2f, enemy.data.health, 2);

            Host.Give(p, Example.Host.Card("Stand Speed"));
            Host.Press(p, "E");
            // Right after pressing E, the cooldown of ability 1 must read 16 × 0.85 = 13.6,
            // checked to one decimal.
            Assert.Equal(16f * 0.85f, p.GetComponent<Stand>().CooldownLeft(1), 1);

            Host.Give(p, Example.Host.Card("Stand Durability"));
            Assert.Equal(130f, p.data.maxHealth, 2);
            // Stand Durability also shortens block cooldown, giving a multiplier of 0.9.
            Assert.Equal(0.9f, p.data.block.cdMultiplier, 3);

            for (int i = 0; i < 4; i++) Host.Give(p, Example.Host.Card("Stand Precision"));
            var rolls = Enumerable.Range(0, 1000).Select(_ => StandStats.Damage(p, 10f)).ToList();
            // With four Precision cards, roughly 60% of 1000 rolls must land above 20; the
            // accepted band of 520 to 680 allows for random spread.
            Assert.InRange(rolls.Count(d => d > 20f), 520, 680);
        }

        [Fact]
        public void NoStandCardIsEverOfferedAndOtherCardsPass()
        {
            CardInfo outside = null;
            // BuildCard hands the new CardInfo to the callback, which is the only way the test
            // gets hold of it.
            CustomCard.BuildCard<OutsideCard>(c => outside = c);
            var p = Host.AddPlayer(0, 0f, 0f);
            var offers = Offers(p);
            Assert.Contains(outside.cardName, offers);
            // IsStandCard is false for Stand Arrow, since the next line expects the Arrow among
            // the offers while no offered card is a stand card.
            Assert.DoesNotContain(Host.Offers(p), StandRegistry.IsStandCard);
            Assert.Equal(new[] { "Stand Arrow", outside.cardName }, offers);
            // The built card stays in the shared CardChoice.cards list, so it is removed here to
            // keep it out of later tests.
            CardChoice.cards.Remove(outside);
        }

        [Fact]
        public void AnArrowCopyIsHandledOnceAndANewGameForgetsTheCounts()
        {
            Setting("AllowMultipleStands", "true");
            var p = Host.AddPlayer(0, 0f, 0f);
            Host.Pick(p, "Stand Arrow");
            Host.Wait(0.3f);
            Assert.Single(p.GetComponents<Stand>());
            // The held copy handed in again grants nothing; a second copy grants one more Stand.
            Example.Host.Card("Stand Arrow").GetComponent<CustomCard>().OnAddCard(p, null, null, p.data, null, null, null, null);
            Host.Wait(0.3f);
            Assert.Single(p.GetComponents<Stand>());
            Host.Pick(p, "Stand Arrow");
            Host.Wait(0.3f);
            Assert.Equal(2, p.GetComponents<Stand>().Length);

            // After NewGame, a fresh player's pick grants a Stand again, which shows that the
            // per-copy counts from the earlier game were cleared.
            Host.NewGame();
            p = Host.AddPlayer(0, 0f, 0f);
            Host.Pick(p, "Stand Arrow");
            Host.Wait(0.3f);
            Assert.NotNull(p.GetComponent<Stand>());
        }

        /// <summary>
        /// A minimal card with an empty add handler, no art and no stats; it is registered as a
        /// card that is not a Stand card.
        /// </summary>
        private class OutsideCard : CustomCard
        {
            public override void OnAddCard(Player player, Gun gun, GunAmmo gunAmmo, CharacterData data, HealthHandler health, Gravity gravity, Block block, CharacterStatModifiers characterStats) { }
            protected override string GetTitle() => "Outside Card";
            protected override string GetDescription() => "From another plugin.";
            protected override GameObject GetCardArt() => null;
            protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Common;
            protected override CardInfoStat[] GetStats() => new CardInfoStat[0];
            protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        }
    }
}
