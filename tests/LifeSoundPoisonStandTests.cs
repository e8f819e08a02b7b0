/*
 * Drives each Stand's four moves through the test host and checks the damage, healing, stun, slow,
 * knockback and projectile counts they leave behind. Every test gives one player a Stand with
 * WithStand and adds enemies and allies by team and position. It then presses block, Q, E and R in
 * turn, and the waits between presses let timed effects land before the asserts. Put is called
 * before a move that needs a target at a set distance, because earlier knockback moves it.
 * Expected health is often written as the hits that make it up, so each sum shows its parts.
 */
using System.Linq;
using BizarreJoJoStands;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LifeSoundPoisonStandTests : GameTest
    {
        [Fact]
        public void GoldExperienceBarragesRootsHealsAndShields()
        {
            var enemy = Host.AddPlayer(1, 30f, 0f);
            var ally = Host.AddPlayer(0, -2f, 0f);
            var p = WithStand("Gold Experience");
            Host.Press(p, "E");
            // With the only enemy at x 30, E finds nothing in reach and says so in world-space
            // text.
            Assert.Contains("Tree roots: no target", Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text));

            Put(enemy, 2f);
            Host.Press(p, "block");
            Host.Wait(0.6f);
            // Expected 40: from 100, seven barrage hits of 6 (42) and a closing hit of 18.
            Assert.Equal(100f - 7 * 6f - 18f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned && enemy.data.stats.slow > 0f);
            Put(enemy, 2f);
            Host.Press(p, "E");
            // E takes the enemy from 40 to 30 and keeps it stunned.
            Assert.Equal(30f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);

            // The ally is set to 50 so that Q's heal shows as 35, reaching 85.
            ally.data.health = 50f;
            Host.Press(p, "Q");
            Assert.Equal(85f, ally.data.health, 1);
            Host.Press(p, "R");
            // The user starts from 120 here, and a 10 damage hit after R leaves 116, so only 4
            // gets through.
            p.data.healthHandler.CallTakeDamage(Vector2.up * 10f, Vector2.zero, null, enemy);
            Assert.Equal(120f - 4f, p.data.health, 1);
        }

        [Fact]
        public void GoldExperienceRequiemReturnsHitsToZeroHealsAndLoosesScarabs()
        {
            // The enemy stands in punch reach at x 2, and the shooter on the same team at x -6
            // supplies a bullet for the returned hit.
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var shooter = Host.AddPlayer(1, -6f, 0f);
            var ally = Host.AddPlayer(0, 0f, 3f);
            var p = WithStand("Gold Experience Requiem");
            Host.Press(p, "block");
            Host.Wait(1f);
            Assert.True(enemy.data.dead);

            Host.Press(p, "Q");
            Assert.NotNull(p.GetComponent<ReturnToZero>());
            // Once Q has added ReturnToZero, the shooter's bullet leaves the user at 120 and takes
            // 12.5 off the shooter instead.
            Host.Aim(shooter, 1f, 0f);
            Host.Press(shooter, "fire");
            Host.Wait(0.3f);
            Assert.Equal(120f, p.data.health, 1);
            Assert.Equal(100f - 12.5f, shooter.data.health, 1);

            // E heals the ally by 30, from 50 to 80.
            ally.data.health = 50f;
            Host.Press(p, "E");
            Assert.Equal(80f, ally.data.health, 1);
            // Aimed left toward the shooter, R looses six projectiles, and within 0.5 s they must
            // take more than 12 off the shooter's 87.5.
            Host.Aim(p, -1f, 0f);
            Host.Press(p, "R");
            Assert.Equal(6, Object.FindObjectsOfType<StandProjectile>().Length);
            Host.Wait(0.5f);
            Assert.True(shooter.data.health < 87.5f - 12f);
        }

        [Fact]
        public void StickyFingersPunchesStunsZipsAwayAndHides()
        {
            // E from x 2 does 25 and stuns, and the later block barrage must kill the enemy within
            // 1 s.
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Sticky Fingers");
            Host.Press(p, "E");
            Assert.Equal(75f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);
            Put(enemy, 2f);
            Host.Wait(0.5f);
            Put(enemy, 2f);
            Host.Press(p, "block");
            Host.Wait(1f);
            Assert.True(enemy.data.dead);

            Host.Press(p, "Q");
            // Q zips the user from x 0 to x 9.
            Assert.Equal(9f, p.transform.position.x, 1);
            Host.Press(p, "R");
            // After R, a 30 damage hit does nothing and the user stays at 100.
            p.data.healthHandler.CallTakeDamage(Vector2.up * 30f, Vector2.zero, null, enemy);
            Assert.Equal(100f, p.data.health);
        }

        [Fact]
        public void SexPistolsSteersTheUsersBulletsFiresBearingsAndErasesEnemyBullets()
        {
            // The enemy at (6, 4) is off the line of a shot aimed straight right, so the bullet
            // only reaches it by turning; the shooter on the enemy team gives R a bullet to erase.
            var enemy = Host.AddPlayer(1, 6f, 4f);
            var shooter = Host.AddPlayer(1, -5f, 0f);
            var p = WithStand("Sex Pistols");
            // A bullet far from every enemy, fired first, is left alone and the later one still turns.
            Put(p, -100f);
            Host.Aim(p, 0f, -1f);
            Host.Press(p, "fire");
            Host.Wait(0.4f);
            Put(p, 0f);
            Host.Aim(p, 1f, 0f);
            Host.Press(p, "fire");
            // The second bullet is fired right from x 0, and a block a moment later turns it onto
            // the enemy for 27.5; after Q the next shot also turns, taking the enemy to 45.
            Host.Wait(0.05f);
            Host.Press(p, "block");
            Host.Wait(0.5f);
            Assert.Equal(100f - 27.5f, enemy.data.health, 1);
            Host.Press(p, "Q");
            Host.Press(p, "fire");
            Host.Wait(0.5f);
            Assert.Equal(100f - 55f, enemy.data.health, 1);

            // Stray shots fires bearings and leaves a bullet fired away from the enemies alone.
            Host.Aim(p, 0f, -1f);
            Host.Press(p, "fire");
            Host.Aim(p, 6f, 4f);
            Host.Press(p, "E");
            // After E there are six StandProjectile objects, and the one user bullet nearer than x
            // -50 (the downward shot, not the far first one) must still be heading down.
            Assert.Equal(6, Object.FindObjectsOfType<StandProjectile>().Length);
            Assert.True(Object.FindObjectsOfType<MoveTransform>().Single(m => m.GetComponent<ProjectileHit>()?.ownPlayer == p && m.transform.position.x > -50f).velocity.y < 0f);
            Host.Wait(0.3f);
            // The bearings take more than 12 off the enemy's 45.
            Assert.True(enemy.data.health < 45f - 12f);

            Host.Aim(shooter, 1f, 0f);
            Host.Press(shooter, "fire");
            Host.Wait(0.05f);
            // R, pressed 0.05 s after the shooter fires, disables that bullet's MoveTransform, and
            // the user stays at 100 and gains a DamageResist component.
            Host.Press(p, "R");
            Host.Wait(0.3f);
            Assert.False(Object.FindObjectsOfType<ProjectileHit>().Single(b => b.ownPlayer == shooter).GetComponent<MoveTransform>().enabled);
            Assert.Equal(100f, p.data.health);
            Assert.NotNull(p.GetComponent<DamageResist>());
        }

        [Fact]
        public void MoodyBluesReplaysPunchesEnemiesAndItsUser()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Moody Blues");
            // The first block punch lands at once for 18, and with the enemy back in reach the
            // replay adds 12 more by 0.9 s, giving 70.
            Host.Press(p, "block");
            Assert.Equal(82f, enemy.data.health, 1);
            Host.Wait(0.3f);
            Put(enemy, 2f);
            Host.Wait(0.6f);
            Assert.Equal(70f, enemy.data.health, 1);

            // After the waits the enemy is at x 3, and Q must push it past x 5 and stun it.
            Host.Wait(1f);
            Put(enemy, 6f);
            Host.Wait(2.7f);
            Put(enemy, 3f);
            Host.Wait(0.5f);
            Host.Press(p, "Q");
            Assert.True(enemy.transform.position.x > 5f);
            Assert.True(enemy.data.isStunned);

            // The user is moved to x -4, and E brings it back to x 0, where it stood earlier in
            // the test.
            Put(p, -4f);
            Host.Wait(0.1f);
            Host.Press(p, "E");
            Assert.Equal(0f, p.transform.position.x, 1);
            Put(enemy, 2f);
            // R from reach must take more than 30 off the enemy's 70 within 1 s.
            Host.Press(p, "R");
            Host.Wait(1f);
            Assert.True(enemy.data.health < 70f - 30f);
        }

        [Fact]
        public void PurpleHazeInfectsWithBarrageCloudCapsulesAndOverload()
        {
            // The enemy stands in reach at x 2, the second enemy sits straight above for the
            // upward Q, and the ally at x -3 is the one R must hurt.
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var other = Host.AddPlayer(1, 0f, 5f);
            var ally = Host.AddPlayer(0, -3f, 0f);
            var p = WithStand("Purple Haze");
            // Within 1 s the block barrage must take the enemy below 35 and leave a BurnVisual on
            // it.
            Host.Press(p, "block");
            Host.Wait(1f);
            Assert.True(enemy.data.health < 35f);
            Assert.True(enemy.GetComponent<BurnVisual>() != null);

            Host.Aim(p, 0f, 1f);
            Host.Press(p, "Q");
            Host.Wait(1f);
            // Q's cloud hurts the enemy above by more than 10 but adds no BurnVisual; only the E
            // capsule adds one.
            Assert.True(other.data.health < 100f - 10f);
            Assert.Null(other.GetComponent<BurnVisual>());
            Host.Press(p, "E");
            Host.Wait(0.3f);
            Assert.NotNull(other.GetComponent<BurnVisual>());

            // R's overload hurts the ally by more than 10 while the user keeps full health.
            Host.Press(p, "R");
            Host.Wait(1f);
            Assert.True(ally.data.health < 100f - 10f);
            Assert.Equal(100f, p.data.health);
        }

        [Fact]
        public void SpiceGirlLaunchesSoftensResistsAndSprings()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Spice Girl");
            Host.Press(p, "block");
            Host.Wait(1f);
            // Expected 26: from 100, nine hits of 6 and a closing 20, and the enemy ends above y
            // 2.
            Assert.Equal(100f - 9 * 6f - 20f, enemy.data.health, 1);
            Assert.True(enemy.transform.position.y > 2f);

            Put(enemy, 3f);
            Host.Press(p, "Q");
            // Q slows the enemy by more than half, and within 0.3 s it rises past y 3.
            Assert.True(enemy.data.stats.slow > 0.5f);
            Host.Wait(0.3f);
            Assert.True(enemy.transform.position.y > 3f);

            Host.Press(p, "E");
            // After E, a 10 damage hit leaves 111 of 115, so only 4 gets through.
            p.data.healthHandler.CallTakeDamage(Vector2.up * 10f, Vector2.zero, null, enemy);
            Assert.Equal(115f - 4f, p.data.health, 1);
            Host.Press(p, "R");
            Host.Wait(0.3f);
            // R carries the user past x 2 within 0.3 s.
            Assert.True(p.transform.position.x > 2f);
        }

        [Fact]
        public void EchoesAct1WhipsSticksASoundDashesAndWallsOff()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Echoes Act 1");
            // Block does 12 and pushes the enemy past x 3.
            Host.Press(p, "block");
            Host.Wait(0.3f);
            Assert.Equal(88f, enemy.data.health, 1);
            Assert.True(enemy.transform.position.x > 3f);

            Put(enemy, 3f);
            // Q does 8 more (80) and leaves the enemy stunned and slowed by more than half, then E
            // dashes the user past x 3.
            Host.Press(p, "Q");
            Assert.Equal(80f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned && enemy.data.stats.slow > 0.5f);
            Host.Press(p, "E");
            Host.Wait(0.3f);
            Assert.True(p.transform.position.x > 3f);

            // Both players go back to their places before R, which does another 8 (72) and slows
            // the enemy.
            Host.Wait(0.5f);
            Put(p, 0f);
            Put(enemy, 3f);
            Host.Press(p, "R");
            Assert.Equal(72f, enemy.data.health, 1);
            Assert.True(enemy.data.stats.slow > 0.5f);
        }

        [Fact]
        public void EchoesAct2SlapsBoingsSizzlesAndLaysATrap()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Echoes Act 2");
            // Block does 16 at once, and Q then does 12 more and knocks the enemy past x 5 within
            // 0.3 s.
            Host.Press(p, "block");
            Assert.Equal(84f, enemy.data.health, 1);
            Put(enemy, 3f);
            Host.Press(p, "Q");
            Assert.Equal(72f, enemy.data.health, 1);
            Host.Wait(0.3f);
            Assert.True(enemy.transform.position.x > 5f);

            Put(enemy, 3f);
            // E marks the enemy with a BurnVisual and adds 24 damage over 3.2 s, from 72 to 48.
            Host.Press(p, "E");
            Assert.NotNull(enemy.GetComponent<BurnVisual>());
            Host.Wait(3.2f);
            Assert.Equal(72f - 24f, enemy.data.health, 1);

            // With the enemy at x 8, R lays a SoundTrap, and moving the enemy to x 0 sets it off
            // for 12 (36) and lifts it above y 1.
            Put(enemy, 8f);
            Host.Press(p, "R");
            Assert.NotNull(Object.FindObjectOfType<SoundTrap>());
            Put(enemy, 0f);
            Host.Wait(0.3f);
            Assert.Equal(48f - 12f, enemy.data.health, 1);
            Assert.True(enemy.transform.position.y > 1f);
        }

        [Fact]
        public void EchoesAct3PinsFreezesBoingsAndBlasts()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            // The second enemy stands behind the user at x -3.
            var other = Host.AddPlayer(1, -3f, 0f);
            var p = WithStand("Echoes Act 3");
            // Block does 18, pins the enemy below y -1 and slows it by more than half.
            Host.Press(p, "block");
            Host.Wait(0.3f);
            Assert.Equal(82f, enemy.data.health, 1);
            Assert.True(enemy.transform.position.y < -1f && enemy.data.stats.slow > 0.5f);

            // Q pins the second enemy the same way but does no damage.
            Host.Press(p, "Q");
            Host.Wait(0.3f);
            Assert.True(other.transform.position.y < -1f && other.data.stats.slow > 0.5f);
            Assert.Equal(100f, other.data.health);

            Put(enemy, 3f);
            // E does 12 and knocks the enemy past x 5, and R then does 8 more, from 70 to 62, and
            // slows it.
            Host.Press(p, "E");
            Assert.Equal(70f, enemy.data.health, 1);
            Host.Wait(0.3f);
            Assert.True(enemy.transform.position.x > 5f);
            Put(enemy, 3f);
            Host.Press(p, "R");
            Assert.Equal(62f, enemy.data.health, 1);
            Assert.True(enemy.data.stats.slow > 0.5f);
        }
    }
}
