/*
 * Plays Stands through the test host and checks how they appear, follow and stack on their owner.
 * It also checks how keys, pad buttons and block run abilities under cooldown, stun and stopped
 * time, how hand-to-hand Stands turn gun fire into jabs, and what the screen HUD and world-space
 * text show. BodyOf reads a Stand's private root transform by reflection to find its body, and Hud
 * and WorldTexts gather screen-space and world-space text for the asserts to search.
 */
using System.Linq;
using System.Reflection;
using BizarreJoJoStands;
using ModdingUtils.Utils;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlayTests : GameTest
    {
        /// <summary>
        /// If Stand has no non-public instance field named root, GetField returns null and this
        /// call throws.
        /// </summary>
        private static Vector2 BodyOf(Stand s) =>
            ((Transform)typeof(Stand).GetField("root", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s)).position;

        private static string[] Hud() => Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text).ToArray();
        private static string[] WorldTexts() => Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text).ToArray();

        [Fact]
        public void AStandAppearsFollowsItsOwnerStacksAndGoesAfterItsCard()
        {
            var p = WithStand("Star Platinum");
            Host.Give(p, Example.Host.Card("The World"));
            Host.Wait(1f);
            var stands = p.GetComponents<Stand>();
            Assert.Equal(2, stands.Length);
            // Two Stands on one owner stay more than 1 apart, and after the owner jumps to (10, 5)
            // the first comes within 2 of it in 1 s.
            Assert.True(Vector2.Distance(BodyOf(stands[0]), BodyOf(stands[1])) > 1f);
            p.transform.position = new Vector3(10f, 5f, 0f);
            Host.Wait(1f);
            Assert.True(Vector2.Distance(BodyOf(stands[0]), p.transform.position) < 2f);

            // Removing The World's card takes its Stand away within 2 s and leaves only Star
            // Platinum.
            Cards.instance.RemoveCardFromPlayer(p, Example.Host.Card("The World"), Cards.SelectionType.All, true);
            Host.Wait(2f);
            Assert.Equal("Star Platinum", Assert.Single(p.GetComponents<Stand>()).CardTitle);
        }

        [Fact]
        public void BlockRunsTheBlockMoveOnItsCooldownScaledBySpeedAndTheSetting()
        {
            // The setting halves the cooldown and Stand Speed cuts it further: a second block 0.45
            // s later does nothing, but one at 0.55 s lands, so the scaled block cooldown falls
            // between the two.
            Setting("CooldownMultiplier", "0.5");
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("King Crimson");
            Host.Give(p, Example.Host.Card("Stand Speed"));
            Host.Press(p, "block");
            float once = enemy.data.health;
            Assert.True(once < 100f);
            enemy.transform.position = new Vector3(2f, 0f, 0f);
            Host.Wait(0.45f);
            Host.Press(p, "block");
            Assert.Equal(once, enemy.data.health);
            enemy.transform.position = new Vector3(2f, 0f, 0f);
            Host.Wait(0.1f);
            Host.Press(p, "block");
            Assert.True(enemy.data.health < once);
        }

        [Fact]
        public void KeysAndPadButtonsRunAbilitiesWithTheirHints()
        {
            // On the pad player, D-pad up starts a time stop, down leaves more than 5 s on ability
            // 0's cooldown, and right reports no road roller target.
            var pad = WithStand("The World", 0f, 0, pad: true);
            Host.Press(pad, "DPadUp");
            Assert.True(TimeStop.IsActive);
            Host.Press(pad, "DPadDown");
            Assert.True(pad.GetComponent<Stand>().CooldownLeft(0) > 5f);
            Host.Press(pad, "DPadRight");
            Assert.Contains("Road roller: no target", WorldTexts());

            var keys = WithStand("Magician's Red", 20f);
            Host.Press(keys, "R");
            Host.Wait(0.5f);
            // A second R while the first is cooling down shows the time left above the Stand.
            Host.Press(keys, "R");
            Assert.Contains("Flame breath: 8s", WorldTexts());
            StandNet.SendSilence(keys, 3f);
            Host.Wait(0.5f);
            Host.Press(keys, "E");
            Assert.Contains("Stand disc stolen!", WorldTexts());
        }

        [Fact]
        public void StunnedOrFrozenOwnersUseOnlyTheAbilitiesAllowedInStoppedTime()
        {
            var p = WithStand("King Crimson", 20f);
            // While stunned, E is refused and its cooldown stays at 0.
            StandNet.SendStun(p, 2f);
            Host.Press(p, "E");
            Assert.Equal(0f, p.GetComponent<Stand>().CooldownLeft(1));
            Host.Wait(2f);

            var world = WithStand("The World", 0f, 1);
            // The World on team 1 stops time with T and freezes the King Crimson user; E is still
            // refused, but Q runs, ends the freeze and erases the user.
            Host.Press(world, "T");
            Assert.True(TimeStop.IsFrozen(p));
            Host.Press(p, "E");
            Assert.Equal(0f, p.GetComponent<Stand>().CooldownLeft(1));
            Host.Press(p, "Q");
            Assert.False(TimeStop.IsFrozen(p));
            Assert.True(TimeErase.IsErased(p));
        }

        [Fact]
        public void ABoundKeyReplacesItsDefault()
        {
            // Binding Ability1 to Alpha1 gives it the label 1, and Q then no longer runs ability
            // 0.
            Setting("Ability1", "Alpha1");
            Assert.Equal("1", StandConfig.KeyLabel(0));
            var p = WithStand("Silver Chariot");
            Host.Press(p, "Q");
            Assert.Equal(0f, p.GetComponent<Stand>().CooldownLeft(0));
            Host.Press(p, "Alpha1");
            Assert.True(p.GetComponent<Stand>().CooldownLeft(0) > 0f);
            Setting("Ability2", "Keypad5");
            Assert.Equal("Num5", StandConfig.KeyLabel(1));
        }

        [Fact]
        public void AHandToHandStandHolstersTheGunAndFireThrowsJabsUntilCTakesItOut()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Star Platinum");
            var sprite = p.data.weaponHandler.gun.GetComponentInChildren<SpriteRenderer>(true);
            Assert.False(sprite.enabled);
            // With three projectiles per shot, fire throws three jabs for 18, 9 and 9 and spawns
            // no bullets.
            p.data.weaponHandler.gun.numberOfProjectiles = 3;
            Host.Press(p, "fire");
            Host.Wait(0.2f);
            Assert.Equal(100f - 18f - 9f - 9f, enemy.data.health, 2);
            Assert.Empty(Object.FindObjectsOfType<ProjectileHit>());

            // C draws the gun, after which fire spawns three real projectiles, and C again
            // holsters it; on a pad, RightStickButton also draws it.
            Host.Press(p, "C");
            Host.Wait(0.3f);
            Assert.True(sprite.enabled);
            Host.Press(p, "fire");
            Assert.Equal(3, Object.FindObjectsOfType<ProjectileHit>().Length);
            Host.Press(p, "C");
            Host.Wait(0.3f);
            Assert.False(sprite.enabled);

            var pad = WithStand("Star Platinum", 10f, 0, pad: true);
            Host.Press(pad, "RightStickButton");
            Host.Wait(0.3f);
            Assert.True(pad.data.weaponHandler.gun.GetComponentInChildren<SpriteRenderer>(true).enabled);
        }

        [Fact]
        public void GunStandsKeepTheGun()
        {
            // A gun Stand leaves the gun drawn, and fire spawns the user's bullet.
            var p = WithStand("The Emperor");
            Host.Wait(0.3f);
            Assert.True(p.data.weaponHandler.gun.GetComponentInChildren<SpriteRenderer>(true).enabled);
            Host.Press(p, "fire");
            Assert.Contains(Object.FindObjectsOfType<ProjectileHit>(), b => b.ownPlayer == p);
        }

        [Fact]
        public void TheHudShowsEachLocalStandWithCooldownsGradesAndAOneTimeHint()
        {
            // The hint shows once per Stand a session: this test plays a fresh session.
            ((System.Collections.Generic.HashSet<string>)typeof(StandHud).GetField("hinted", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // With the Stand Power card, the HUD after Q lists the Stand's name, the Emerald
            // Splash line, the 16 s cooldown, the grades and the block move, and no cooldown is
            // shown above the Stand.
            var p = WithStand("Hierophant Green");
            Host.Give(p, Example.Host.Card("Stand Power"));
            Host.Press(p, "Q");
            Host.Wait(0.3f);
            var hud = Hud();
            Assert.Contains("Hierophant Green", hud);
            Assert.Contains("20m Emerald Splash", hud);
            Assert.Contains("16", hud);
            Assert.Contains(hud, t => t.StartsWith("PWR <b><color=#b4d2ff>D</color></b>   SPD <b><color=#8a86a0>E"));
            Assert.Contains(hud, t => t.Contains("Block</color>  Emerald Splash"));
            Assert.DoesNotContain(WorldTexts(), t => t.Contains("Q 16"));

            // After 8 s a second Hierophant Green joins on the other team; since the hint was
            // already shown this session, no STAND: line appears and the name is listed twice.
            Host.Wait(8f);
            var again = WithStand("Hierophant Green", 5f, 1);
            Host.Wait(0.2f);
            Assert.DoesNotContain(Hud(), t => t.StartsWith("STAND:"));
            Assert.Equal(2, Hud().Count(t => t == "Hierophant Green"));
        }

        [Fact]
        public void CooldownsShowAboveTheStandWhenAskedOrWithoutTheHud()
        {
            // With the HUD off, the Q cooldown of 16 shows above the Stand next to the ready E and
            // R.
            Setting("AbilityHud", "false");
            var p = WithStand("Hierophant Green");
            Host.Press(p, "Q");
            Host.Wait(0.5f);
            Assert.DoesNotContain("Hierophant Green", Hud());
            Assert.Contains("<color=#8a86a0>Q 16</color>  E  R", WorldTexts());
        }
    }
}
