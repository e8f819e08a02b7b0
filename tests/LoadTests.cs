/*
 * Checks that the plugin loaded: the log reports 38 Stands and no failed patches or missing items,
 * HealthHandler.DoDamage and WeaponHandler.Attack are patched, and every Stand card carries its
 * title as its name and has art.
 */
using System.Linq;
using BizarreJoJoStands;
using HarmonyLib;
using Xunit;

namespace Tests
{
    public class LoadTests : GameTest
    {
        [Fact]
        public void PluginPatchesTheGameAndBuildsEveryCardWithItsArt()
        {
            Assert.Contains("JoJo cards registered (38 Stands)", Host.Log);
            Assert.DoesNotContain("Harmony patches failed", Host.Log);
            Assert.DoesNotContain("not found", Host.Log);
            var patched = Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).ToList();
            Assert.Contains("HealthHandler.DoDamage", patched);
            Assert.Contains("WeaponHandler.Attack", patched);

            var player = Host.AddPlayer(0, 0f, 0f);
            var offers = Host.Offers(player);
            Assert.Equal(38, StandRegistry.All.Count);
            foreach (var stand in StandRegistry.All)
            {
                Assert.Equal(stand.Title, stand.Card.cardName);
                Assert.NotNull(stand.Card.cardArt);
                // A fresh player is never offered a Stand card directly.
                Assert.DoesNotContain(stand.Card, offers);
            }
            // The arrow, Rokakaka and corpse part cards, and every card named in
            // StandStats.Titles, also need art.
            foreach (var title in new[] { "Stand Arrow", "Requiem Arrow", "Rokakaka", "Saint's Corpse Part" }.Concat(StandStats.Titles))
                Assert.NotNull(Example.Host.Card(title).cardArt);
        }
    }
}
