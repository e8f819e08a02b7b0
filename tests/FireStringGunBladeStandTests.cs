/*
 * Tests each Stand's four abilities by driving them like a player. Enemies are placed with Enemy
 * and start from 1000 health, which is the base the damage checks count down from. Host.Press
 * triggers block, Q, E, R or fire, and Host.Wait advances time so hits over time, cooldowns and
 * movement can play out. Put moves players back into place between abilities, because earlier
 * abilities push or pull them. Checks read exact or minimum health loss, stun and slow flags,
 * positions, projectile counts from Flying, and added components such as BurnVisual, SpeedBoost
 * and DamageResist.
 */
using System.Linq;
using BizarreJoJoStands;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FireStringGunBladeStandTests : GameTest
    {
        [Fact]
        public void MagiciansRedThrowsBurningFireballsBindsAndBreathesFlame()
        {
            var enemy = Enemy(3f);
            var p = WithStand("Magician's Red");
            Host.Press(p, "block");
            Host.Wait(0.3f);
            // Within 0.3 s, at least three 16-point hits have landed, so health is below 1000 − 48
            // = 952.
            Assert.True(enemy.data.health < 1000f - 3 * 16f);
            Assert.NotNull(enemy.GetComponent<BurnVisual>());
            Host.Press(p, "Q");
            Assert.True(enemy.data.isStunned);
            Host.Press(p, "E");
            // E launches all 8 fireballs at once.
            Assert.Equal(8, Flying("Fireball"));
            Host.Wait(3.5f);
            Put(enemy, 3f);
            float before = enemy.data.health;
            Host.Press(p, "R");
            // R deals 11 at once, and the burn keeps adding damage over the next second.
            Assert.Equal(before - 11f, enemy.data.health, 1);
            Host.Wait(1f);
            Assert.True(enemy.data.health < before - 11f);
            Assert.NotNull(enemy.GetComponent<BurnVisual>());
        }

        [Fact]
        public void HierophantGreenSplashesEmeraldsAndBindsWithItsTentacle()
        {
            var enemy = Enemy(4f);
            var p = WithStand("Hierophant Green");
            Host.Press(p, "block");
            Host.Wait(0.5f);
            // Five 7-point hits within 0.5 s leave health at most 965.
            Assert.True(enemy.data.health <= 1000f - 5 * 7f);
            Host.Wait(1.5f);
            Host.Press(p, "Q");
            Assert.Equal(24, Flying("Emerald"));
            Host.Wait(0.3f);
            // The emerald count rises above the first 24 within 0.3 s, so more emeralds appear
            // after the first volley.
            Assert.True(Flying("Emerald") > 24);
            Host.Wait(1.5f);
            Put(enemy, 4f);
            Host.Press(p, "E");
            Assert.True(enemy.data.isStunned);
            float before = enemy.data.health;
            Host.Press(p, "R");
            Host.Wait(0.8f);
            // R lands at least three 7-point hits within 0.8 s.
            Assert.True(enemy.data.health <= before - 3 * 7f);
        }

        [Fact]
        public void HermitPurpleWhipsAndPullsWithBurningVinesAndRunsAway()
        {
            var enemy = Enemy(2f);
            var p = WithStand("Hermit Purple");
            Host.Press(p, "block");
            Assert.Equal(1000f - 16f, enemy.data.health, 1);
            Host.Wait(0.5f);
            Assert.NotNull(enemy.GetComponent<BurnVisual>());
            // The block hit burns the enemy and pushes it from x 2 beyond 2.5.
            Assert.True(enemy.transform.position.x > 2.5f);
            Host.Wait(1f);
            Put(enemy, 8f);
            Host.Press(p, "Q");
            Host.Wait(0.3f);
            // Q pulls the enemy from x 8 to under x 3 within 0.3 s.
            Assert.True(enemy.transform.position.x < 3f);
            Host.Wait(1f);
            Put(enemy, 2f);
            float before = enemy.data.health;
            Host.Press(p, "E");
            // E deals exactly 32 at once.
            Assert.Equal(before - 32f, enemy.data.health, 1);
            Host.Press(p, "R");
            Host.Wait(0.3f);
            Assert.NotNull(p.GetComponent<SpeedBoost>());
            // R adds a SpeedBoost that sets movement speed to 1.6 and carries the player past x 2.
            Assert.Equal(1.6f, p.data.stats.movementSpeed, 3);
            Assert.True(p.transform.position.x > 2f);
        }

        [Fact]
        public void TheEmperorCurvesOnlyWhileAskedAndShootsFansAndAmbushes()
        {
            var enemy = Enemy(6f);
            var p = WithStand("The Emperor");
            Host.Press(p, "block");
            Host.Wait(0.3f);
            Assert.True(enemy.data.health < 1000f - 10f);
            // A quick draw leaves the bullets' curve slight; Curving bullets makes it strong.
            Host.Aim(p, 0f, 1f);
            Host.Press(p, "fire");
            Host.Wait(0.15f);
            // With no extra curving, the single bullet still flies within 15° of straight up after
            // 0.15 s.
            Assert.True(Vector2.Angle(Vector2.up, Assert.Single(Object.FindObjectsOfType<MoveTransform>()).velocity) < 15f);
            Host.Wait(5f);
            Host.Press(p, "Q");
            Host.Press(p, "fire");
            Host.Wait(0.15f);
            // After Q, the same shot bends more than 30° away from straight up.
            Assert.True(Vector2.Angle(Vector2.up, Assert.Single(Object.FindObjectsOfType<MoveTransform>()).velocity) > 30f);
            Host.Aim(p, 1f, 0f);
            Put(enemy, 6f);
            float before = enemy.data.health;
            Host.Press(p, "E");
            // E fires 7 tracers, which together take more than 20 health over 2.5 s.
            Assert.Equal(7, Flying("Tracer"));
            Host.Wait(2.5f);
            Assert.True(enemy.data.health < before - 20f);
            Put(enemy, 6f);
            Host.Press(p, "R");
            // Right after R, every Stand projectile is beyond x 8, which is past the enemy at x 6.
            Assert.All(Object.FindObjectsOfType<StandProjectile>(), t => Assert.True(t.transform.position.x > 8f));
            before = enemy.data.health;
            Host.Wait(0.3f);
            Assert.True(enemy.data.health < before);
        }

        [Fact]
        public void SilverChariotFlurriesTakesItsArmorOffLaunchesItsRapierAndWhirls()
        {
            var enemy = Enemy(3f);
            var shooter = Enemy(-8f);
            var p = WithStand("Silver Chariot");
            Host.Press(p, "block");
            Host.Wait(0.8f);
            // 7 × 6 + 14 = 56, so health must be at most 944 after 0.8 s.
            Assert.True(enemy.data.health <= 1000f - 7 * 6f - 14f);
            Host.Press(p, "Q");
            Assert.NotNull(p.GetComponent<SpeedBoost>());
            // With the boost, movement speed is 1.1 × 1.6 = 1.76.
            Assert.Equal(1.1f * 1.6f, p.data.stats.movementSpeed, 3);
            Host.Wait(1f);
            Put(enemy, 5f);
            float before = enemy.data.health;
            Host.Press(p, "E");
            Host.Wait(0.3f);
            // E hits the enemy at x 5 for exactly 28 within 0.3 s.
            Assert.Equal(before - 28f, enemy.data.health, 1);
            Host.Wait(1f);
            Put(enemy, 2f);
            Host.Press(shooter, "fire");
            Host.Wait(0.1f);
            before = enemy.data.health;
            Host.Press(p, "R");
            Assert.Equal(before - 20f, enemy.data.health, 1);
            // R also stops the shooter's bullet in flight by disabling its MoveTransform.
            Assert.False(Assert.Single(Object.FindObjectsOfType<MoveTransform>()).enabled);
            Host.Wait(0.2f);
            Assert.True(enemy.transform.position.x > 2.5f);
            // The player's health is still 100, so the stopped bullet never reached it.
            Assert.Equal(100f, p.data.health);
        }

        [Fact]
        public void ChariotRequiemShufflesSoulsPutsEnemiesToSleepAndGuardsTheArrow()
        {
            var near = Enemy(3f);
            var far = Enemy(-5f);
            var p = WithStand("Chariot Requiem");
            Host.Press(p, "block");
            Host.Wait(0.8f);
            // 7 × 7 + 18 = 67, so health must be at most 933.
            Assert.True(near.data.health <= 1000f - 7 * 7f - 18f);
            Host.Wait(1f);
            Put(near, 3f);
            Host.Press(p, "Q");
            // Q swaps the two enemies' places: the near one goes to x −5 and the far one to x 3,
            // and both are stunned.
            Assert.Equal(-5f, near.transform.position.x, 1);
            Assert.Equal(3f, far.transform.position.x, 1);
            Assert.True(near.data.isStunned && far.data.isStunned);
            Host.Wait(1f);
            Host.Press(p, "E");
            Assert.True(near.data.isStunned && far.data.isStunned);
            // E keeps both enemies stunned and sets their slow above 0.9.
            Assert.True(near.data.stats.slow > 0.9f && far.data.stats.slow > 0.9f);
            Host.Press(p, "R");
            Assert.NotNull(p.GetComponent<DamageResist>());
            p.data.healthHandler.CallTakeDamage(Vector2.up * 20f, p.transform.position, null, near);
            // With DamageResist active, a hit of strength 20 takes only 5 off the expected 120.
            Assert.Equal(120f - 5f, p.data.health, 2);
        }

        [Fact]
        public void CrazyDiamondHealsTeammatesAndThrowsGlassAndFusesEnemiesIntoWalls()
        {
            var mate = Host.AddPlayer(0, 1.5f, 0f);
            var enemy = Enemy(3f);
            var p = WithStand("Crazy Diamond");
            mate.data.health = 50f;
            Host.Press(p, "block");
            Host.Wait(0.8f);
            // 7 × 9 + 22 = 85, so health must be at most 915.
            Assert.True(enemy.data.health <= 1000f - 7 * 9f - 22f);
            // The teammate at x 1.5 gains four 10-point heals during the same combo, rising from
            // 50 to 90.
            Assert.Equal(50f + 4 * 10f, mate.data.health, 1);
            p.data.health = 60f;
            mate.data.health = 20f;
            Host.Press(p, "Q");
            Assert.Equal(100f, p.data.health, 1);
            // Q heals both the user and the teammate by 40, to 100 and 60.
            Assert.Equal(60f, mate.data.health, 1);
            Host.Wait(1f);
            Put(enemy, 5f);
            float before = enemy.data.health;
            Host.Press(p, "E");
            Host.Wait(0.3f);
            Assert.True(enemy.data.health <= before - 8f);
            Host.Wait(1f);
            Put(enemy, 2f);
            before = enemy.data.health;
            Host.Press(p, "R");
            // R deals exactly 22 at once and stuns the enemy.
            Assert.Equal(before - 22f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);
        }

        [Fact]
        public void TheHandSwipesPullsDashesAndErasesBulletsAround()
        {
            var enemy = Enemy(30f, 1f);
            var shooter = Enemy(40f);
            var p = WithStand("The Hand");
            Host.Press(p, "Q");
            // With no enemy in reach, Q shows floating text instead of pulling.
            Assert.Contains("Pull: no target", Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text));
            Put(enemy, 2f, 1f);
            Put(shooter, 8f);
            Host.Aim(shooter, -1f, 0f);
            Host.Press(shooter, "fire");
            Host.Wait(0.1f);
            Host.Press(p, "block");
            Assert.Equal(1000f - 30f, enemy.data.health, 1);
            // The swipe deals 30 and stops the shooter's one bullet.
            Assert.False(Assert.Single(Object.FindObjectsOfType<MoveTransform>()).enabled);
            Host.Wait(1f);
            Put(enemy, 6f);
            Host.Press(p, "Q");
            // Q pulls the enemy from x 6 to x 1.8.
            Assert.Equal(1.8f, enemy.transform.position.x, 1);
            Host.Press(p, "E");
            // E dashes the user to x 8.
            Assert.Equal(8f, p.transform.position.x, 1);
            Put(p, 0f);
            Put(enemy, 2f);
            Put(shooter, -8f);
            Host.Aim(shooter, 1f, 0f);
            Host.Press(shooter, "fire");
            Host.Wait(0.1f);
            Host.Press(p, "R");
            // R stops every bullet in flight and knocks the enemy past x 3 within 0.3 s.
            Assert.All(Object.FindObjectsOfType<MoveTransform>(), m => Assert.False(m.enabled));
            Host.Wait(0.3f);
            Assert.True(enemy.transform.position.x > 3f);
            Assert.Equal(115f, p.data.health);
        }

        [Fact]
        public void HeavensDoorWritesEnemiesBackwardsAndStillAndThrowsPages()
        {
            var enemy = Enemy(2f);
            var p = WithStand("Heaven's Door");
            Host.Press(p, "block");
            Assert.Equal(1000f - 12f, enemy.data.health, 1);
            // The block hit deals 12 and stuns at once.
            Assert.True(enemy.data.isStunned);
            Host.Wait(1.5f);
            Host.Press(p, "Q");
            Assert.True(enemy.data.isStunned);
            Host.Wait(0.3f);
            // Q keeps the enemy stunned and sends it from x 2 beyond x 8 within 0.3 s.
            Assert.True(enemy.transform.position.x > 8f);
            Host.Wait(1.5f);
            Put(enemy, 4f);
            Host.Press(p, "E");
            Host.Wait(1f);
            Assert.True(enemy.data.isStunned);
            float before = enemy.data.health;
            Host.Press(p, "R");
            Host.Wait(0.3f);
            // R lands at least four 9-point pages within 0.3 s.
            Assert.True(enemy.data.health <= before - 4 * 9f);
        }

        [Fact]
        public void AerosmithStrafesDropsABombAndFindsEnemiesByTheirBreath()
        {
            var enemy = Enemy(6f);
            var p = WithStand("Aerosmith");
            Host.Press(p, "block");
            Host.Wait(0.5f);
            // Three 12-point hits within 0.5 s leave health at most 964.
            Assert.True(enemy.data.health <= 1000f - 3 * 12f);
            Host.Wait(1f);
            Put(enemy, 6f);
            Host.Aim(p, 0f, 1f);
            float before = enemy.data.health;
            Host.Press(p, "Q");
            Host.Wait(0.5f);
            // Even while aiming straight up, Q takes at least 2 × 11 from the enemy at x 6.
            Assert.True(enemy.data.health <= before - 2 * 11f);
            Host.Aim(p, 1f, 0f);
            Host.Wait(1f);
            Put(enemy, 6f);
            before = enemy.data.health;
            Host.Press(p, "E");
            Host.Wait(0.5f);
            Assert.True(enemy.data.health <= before - 33f);
            // E takes at least 33 and pushes the enemy from x 6 beyond x 6.5.
            Assert.True(enemy.transform.position.x > 6.5f);
            Host.Press(p, "R");
            // R puts exactly one projectile named Bearing in flight and moves the user past x 3
            // within 0.5 s.
            Assert.Equal(1, Flying("Bearing"));
            Host.Wait(0.5f);
            Assert.True(p.transform.position.x > 3f);
        }
    }
}
