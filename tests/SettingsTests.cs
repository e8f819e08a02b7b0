/*
 * Checks the plugin's config file and how its settings act in play. Every section and default is
 * written, multipliers out of range are clamped, and the Menacing, per-Stand and Volume settings
 * take effect. Online, the host's gameplay settings reach a client, and both the point-end and
 * game-end hooks clear time stops and speed boosts.
 */
using System;
using System.IO;
using System.Linq;
using BizarreJoJoStands;
using Photon.Pun;
using UnboundLib;
using UnboundLib.GameModes;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests : GameTest
    {
        [Fact]
        public void TheSettingsFileHoldsEveryEntryAndEditsCountAtTheNextGame()
        {
            var text = File.ReadAllText(Host.ConfigFile);
            foreach (var line in new[] { "[Controls]", "Ability1 = Q", "Ability4 = T", "GunToggle = C", "[Presentation]", "Volume = 0.6",
                         "AbilityHud = true", "AwakeningHints = true", "CooldownsAboveStand = false", "Menacing = true", "TimeStopColors = true",
                         "[Gameplay]", "CooldownMultiplier = 1", "DamageMultiplier = 1", "AllowMultipleStands = false", "[Stands]" })
                Assert.Contains(line, text);
            // Each Stand has an on switch keyed by its title with apostrophes removed.
            Assert.All(StandRegistry.All, e => Assert.Contains(e.Title.Replace("'", "") + " = true", text));

            // The cooldown multiplier is held between 0.1 and 10 and the damage multiplier at 0 or
            // more: 50 gives 10, -3 gives 0 and 0.01 gives 0.1.
            Setting("CooldownMultiplier", "50");
            Setting("DamageMultiplier", "-3");
            Assert.Equal(10f, StandConfig.CooldownMult);
            Assert.Equal(0f, StandConfig.DamageMult);
            Setting("CooldownMultiplier", "0.01");
            Assert.Equal(0.1f, StandConfig.CooldownMult);
            var enemy = Host.AddPlayer(1, 2f, 0f);
            // With damage at 0 the block leaves the enemy at 100, and at a 0.1 multiplier E shows
            // 1.6 s, a tenth of its unscaled 16 s.
            var p = WithStand("King Crimson");
            Host.Press(p, "block");
            Assert.Equal(100f, enemy.data.health);
            Host.Press(p, "E");
            Assert.Equal(1.6f, p.GetComponent<Stand>().CooldownLeft(1), 1);
        }

        [Fact]
        public void MenacingLetteringBurstsBesideANewStandUnlessTurnedOff()
        {
            WithStand("Star Platinum");
            // A new Stand bursts three MenacingFx; once the setting is off and the first burst has
            // gone within 2 s, a new Stand brings none.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<MenacingFx>().Length);
            Setting("Menacing", "false");
            Host.Wait(2f);
            WithStand("The World");
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MenacingFx>());
        }

        [Fact]
        public void AStandTurnedOffIsNeverAwakenedNorEvolvedInto()
        {
            // Every Stand but Whitesnake is switched off, so Stand Arrow can only give Whitesnake;
            // arrows are then no longer offered, and Requiem Arrow does not evolve it into C-Moon.
            foreach (var e in StandRegistry.All.Where(e => e.Title != "Whitesnake")) Setting(e.Title.Replace("'", ""), "false");
            var p = Host.AddPlayer(0, 0f, 0f);
            Host.Pick(p, "Stand Arrow");
            Host.Wait(0.3f);
            Assert.True(Holds(p, "Whitesnake"));
            Assert.DoesNotContain(Host.Offers(p), c => c.cardName == "Stand Arrow" || c.cardName == "Requiem Arrow");
            Host.Give(p, Example.Host.Card("Requiem Arrow"));
            Host.Wait(1f);
            Assert.True(Holds(p, "Whitesnake"));
            Assert.False(Holds(p, "C-Moon"));
        }

        [Fact]
        public void OnlineTheHostSendsItsGameplaySettingsAndAClientUsesThem()
        {
            Setting("CooldownMultiplier", "2");
            Setting("Purple Haze", "false");
            // Online as master client, the handshake and game start each send one RPCA_Sync,
            // carrying cooldown multiplier, damage multiplier, the multiple-Stand setting and the
            // disabled titles joined with a bar.
            PhotonNetwork.OfflineMode = false;
            PhotonNetwork.InRoom = true;
            int before = NetworkingManager.Sent.Count;
            Host.Handshake();
            Host.Hook(GameModeHooks.HookGameStart);
            var sent = NetworkingManager.Sent.Skip(before).ToList();
            Assert.Equal(2, sent.Count);
            Assert.All(sent, m => Assert.Equal("RPCA_Sync", m.Method));
            Assert.Equal(new object[] { 2f, 1f, false, "Purple Haze" }, sent[0].Args);

            // As a client, calling the same method with the host's values makes them take effect
            // at the next game start: D4C is off and Purple Haze is on again.
            PhotonNetwork.IsMasterClient = false;
            typeof(StandConfig).GetMethod(sent[0].Method).Invoke(null, new object[] { 0.5f, 3f, true, "Star Platinum|D4C" });
            Host.Hook(GameModeHooks.HookGameStart);
            Assert.Equal(0.5f, StandConfig.CooldownMult);
            Assert.Equal(3f, StandConfig.DamageMult);
            Assert.True(StandConfig.MultipleStands);
            Assert.False(StandConfig.Enabled("D4C"));
            Assert.True(StandConfig.Enabled("Purple Haze"));

            // Back offline, the local settings return and nothing more is sent.
            PhotonNetwork.OfflineMode = true;
            Host.Hook(GameModeHooks.HookGameStart);
            Assert.Equal(2f, StandConfig.CooldownMult);
            Assert.False(StandConfig.Enabled("Purple Haze"));
            Assert.Equal(before + 2, NetworkingManager.Sent.Count);
        }

        [Theory]
        [InlineData(GameModeHooks.HookPointEnd)]
        [InlineData(GameModeHooks.HookGameEnd)]
        public void TheEndOfAPointOrGameEndsTimeStopsAndSpeedBoosts(string hook)
        {
            // The enemy fires while Star Platinum's Q has stopped time, so its bullet's
            // MoveTransform is disabled, and the user gets a 1.5 speed boost for 10 s; the hook
            // must restore speed 1, end the stop and let the bullet move.
            var enemy = Host.AddPlayer(1, 3f, 0f);
            var p = WithStand("Star Platinum");
            Host.Aim(enemy, -1f, 0f);
            Host.Press(enemy, "fire");
            Host.Press(p, "Q");
            StandNet.SendSpeed(p, 1.5f, 10f);
            Assert.True(TimeStop.IsFrozen(enemy));
            var bullet = UnityEngine.Object.FindObjectOfType<MoveTransform>();
            Host.Wait(0.1f);
            Assert.False(bullet.enabled);
            Assert.Equal(1.5f, p.data.stats.movementSpeed, 3);

            Host.Hook(hook);
            Assert.Equal(1f, p.data.stats.movementSpeed, 3);
            Host.Wait(0.1f);
            Assert.False(TimeStop.IsActive);
            Assert.False(TimeStop.IsFrozen(enemy));
            Assert.True(bullet.enabled);
        }

        [Fact]
        public void SoundsPlayAtTheirVolumeTimesTheSettingAndVolumeZeroIsSilent()
        {
            // The Volume setting of 0.6 scales each play, so 0.5 becomes 0.3 and 1 becomes 0.6; an
            // unknown name plays nothing, and both plays share one jojo_boom clip that has
            // samples.
            int before = AudioSource.Played.Count;
            Sfx.Play("boom", 0.5f);
            Sfx.Play("boom", 1f);
            Sfx.Play("no such sound");
            var played = AudioSource.Played.Skip(before).ToList();
            Assert.Equal(2, played.Count);
            Assert.Same(played[0].clip, played[1].clip);
            Assert.Equal("jojo_boom", played[0].clip.name);
            Assert.Equal(0.3f, played[0].volume, 3);
            Assert.Equal(0.6f, played[1].volume, 3);
            Assert.True(played[0].clip.samples > 0);

            // At Volume 0 nothing plays, even when a new Stand appears.
            Setting("Volume", "0");
            before = AudioSource.Played.Count;
            WithStand("Star Platinum");
            Sfx.Play("boom");
            Assert.Equal(before, AudioSource.Played.Count);
        }
    }
}
