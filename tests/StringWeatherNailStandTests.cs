/*
 * Drives each string, weather and nail Stand through its block move and its Q, E and R abilities.
 * Each step presses an input on the test host, waits simulated time, then asserts on the enemy's
 * health, position, stun or slow, or on the user's own position and components. Each test keeps
 * one enemy and one Stand user for all its steps, so every assertion depends on the health and
 * positions left by the steps before it. Expected health is written as arithmetic from the 1000
 * the asserts start from, and is compared to one decimal place.
 */
using System.Linq;
using BizarreJoJoStands;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StringWeatherNailStandTests : GameTest
    {
        [Fact]
        public void StoneFreeBarragesReelsInAnEnemyOrItselfToAWallNetsAndUnravels()
        {
            var enemy = Enemy(2f);
            var p = WithStand("Stone Free");
            Host.Press(p, "block");
            Host.Wait(1f);
            // One second of the block move must leave 1000 − 7×9 − 22 = 915.
            Assert.Equal(1000f - 7f * 9 - 22f, enemy.data.health, 1);

            // The enemy is moved out to x = 6 so the Q pull has ground to cover; within 0.4 s it
            // must end inside x = 2.
            enemy.transform.position = new Vector3(6f, 0f, 0f);
            Host.Press(p, "Q");
            Host.Wait(0.4f);
            Assert.True(enemy.transform.position.x < 2f);
            Host.Press(p, "E");
            // E is checked with no wait, so its stun and a slow above 0.7 must apply at once.
            Assert.True(enemy.data.isStunned);
            Assert.True(enemy.data.stats.slow > 0.7f);
            Host.Press(p, "R");
            Assert.NotNull(p.GetComponent<DamageResist>());

            // The enemy is parked high above, a wall is placed at x = 9, and six seconds pass
            // before Q is pressed again; this time the user, not the enemy, must travel past x =
            // 4.
            enemy.transform.position = new Vector3(0f, 30f, 0f);
            Host.Wall(9f, 0f, 1f, 6f);
            Host.Wait(6f);
            Host.Press(p, "Q");
            Host.Wait(0.4f);
            Assert.True(p.transform.position.x > 4f);
        }

        [Fact]
        public void WeatherReportStrikesLightningSlowsInHeavyWeatherAndBlowsEnemiesAndShotsAway()
        {
            var enemy = Enemy(5f);
            var p = WithStand("Weather Report");
            Host.Press(p, "Q");
            // Checked straight after Q: 1000 − 32×1.1 = 964.8. The same 1.1 factor scales the
            // block total later in this test.
            Assert.Equal(1000f - 32f * 1.1f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);
            Host.Press(p, "E");
            Assert.True(enemy.data.stats.slow > 0.8f);

            // The enemy at x = 5 aims left and fires at the user before R. After 0.3 s the enemy
            // must be past x = 8 and the lone shot's MoveTransform disabled, so R must act on both
            // the player and the projectile.
            enemy.transform.position = new Vector3(5f, 0f, 0f);
            Host.Aim(enemy, -1f, 0f);
            Host.Press(enemy, "fire");
            Host.Press(p, "R");
            Host.Wait(0.3f);
            Assert.True(enemy.transform.position.x > 8f);
            Assert.False(Object.FindObjectOfType<ProjectileHit>().GetComponent<MoveTransform>().enabled);

            // Health is read just before the block move so only its damage is measured: (6×9 +
            // 22)×1.1 = 83.6.
            Host.Wait(1f);
            enemy.transform.position = new Vector3(2f, 0f, 0f);
            float before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(1f);
            Assert.Equal(before - (6f * 9 + 22f) * 1.1f, enemy.data.health, 1);
        }

        [Fact]
        public void SoftAndWetBlowsBubblesPlundersAndGoesBeyondThroughAWall()
        {
            var enemy = Enemy(5f);
            var p = WithStand("Soft & Wet");
            Host.Press(p, "Q");
            // Exactly four Bubble objects must be in flight right after Q; the 1.2 s wait lets
            // them reach the enemy.
            Assert.Equal(4, Flying("Bubble"));
            Host.Wait(1.2f);
            Assert.True(enemy.data.health < 1000f);

            enemy.transform.position = new Vector3(5f, 0f, 0f);
            Host.Press(p, "E");
            // E must both silence the enemy's Stand and slow it by more than 0.6, with no wait.
            Assert.True(StandSilence.IsSilenced(enemy));
            Assert.True(enemy.data.stats.slow > 0.6f);

            // The enemy at x = 8 sits behind a wall at x = 4. R must still take exactly 35×1.05 =
            // 36.75 within 0.4 s.
            enemy.transform.position = new Vector3(8f, 0f, 0f);
            Host.Wall(4f, 0f, 1f, 6f);
            float before = enemy.data.health;
            Host.Press(p, "R");
            Host.Wait(0.4f);
            Assert.Equal(before - 35f * 1.05f, enemy.data.health, 1);

            enemy.transform.position = new Vector3(2f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(1f);
            // (7×9 + 22)×1.05 = 89.25 for one second of the block move.
            Assert.Equal(before - (7f * 9 + 22f) * 1.05f, enemy.data.health, 1);
        }

        [Fact]
        public void TuskAct1ShootsNailsInBurstsAndRapidlyAndSpinDashes()
        {
            var enemy = Enemy(5f);
            var p = WithStand("Tusk Act 1");
            float before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(0.5f);
            // Half a second of block must take 3×10×1.05 = 31.5. Q below expects 6×10×1.05 = 63 in
            // 0.6 s, and E expects 5×10×1.05 = 52.5 in 0.8 s.
            Assert.Equal(before - 3 * 10f * 1.05f, enemy.data.health, 1);

            // The enemy is put back at x = 5 before each ability so every damage check starts from
            // the same distance.
            enemy.transform.position = new Vector3(5f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "Q");
            Host.Wait(0.6f);
            Assert.Equal(before - 6 * 10f * 1.05f, enemy.data.health, 1);

            enemy.transform.position = new Vector3(5f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "E");
            Host.Wait(0.8f);
            Assert.Equal(before - 5 * 10f * 1.05f, enemy.data.health, 1);

            // R is checked only by the user's own travel past x = 4.
            Host.Press(p, "R");
            Host.Wait(0.5f);
            Assert.True(p.transform.position.x > 4f);
        }

        [Fact]
        public void TuskAct2ChasingHolesHomeOnAnEnemyOffTheAimThenRapidNailsAndSpinDash()
        {
            var enemy = Enemy(6f, 3f);
            var p = WithStand("Tusk Act 2");
            Host.Press(p, "Q");
            Host.Wait(1.2f);
            // Within 1.2 s Q must take exactly 2×14×1.1 = 30.8 from this enemy, which the test
            // name places off the aim line.
            Assert.Equal(1000f - 2 * 14f * 1.1f, enemy.data.health, 1);

            enemy.transform.position = new Vector3(5f, 0f, 0f);
            float before = enemy.data.health;
            Host.Press(p, "E");
            Host.Wait(0.8f);
            Assert.Equal(before - 6 * 10f * 1.1f, enemy.data.health, 1);

            enemy.transform.position = new Vector3(5f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(0.5f);
            // Block is checked only for some damage, not for an exact amount.
            Assert.True(enemy.data.health < before);

            Host.Press(p, "R");
            Host.Wait(0.5f);
            Assert.True(p.transform.position.x > 4f);
        }

        [Fact]
        public void TuskAct3ChasesWithHolesWormholesThroughAWallAndBurstsNails()
        {
            var enemy = Enemy(6f, 3f);
            var p = WithStand("Tusk Act 3");
            Host.Press(p, "Q");
            Host.Wait(1.2f);
            // "≤" rather than equality, so Q may deal more than the 30.8 expected from the Act 2
            // holes.
            Assert.True(enemy.data.health <= 1000f - 2 * 14f * 1.1f);

            enemy.transform.position = new Vector3(5f, 0f, 0f);
            float before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(0.5f);
            Assert.True(enemy.data.health < before);

            // With the enemy moved far above and a wall at x = 4, E must leave the user at x = 9,
            // on the far side of the wall, with no wait.
            enemy.transform.position = new Vector3(0f, 30f, 0f);
            Host.Wall(4f, 0f, 1f, 6f);
            Host.Press(p, "E");
            Assert.Equal(9f, p.transform.position.x, 1);

            enemy.transform.position = new Vector3(14f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "R");
            Host.Wait(0.6f);
            Assert.True(enemy.data.health < before);
        }

        [Fact]
        public void TuskAct4InfiniteRotationFollowsItsTargetThroughWallsThenNailsAndWormhole()
        {
            var enemy = Enemy(10f, 4f);
            var p = WithStand("Tusk Act 4");
            // A wall 20 tall stands between the user and the enemy. Q must launch exactly one
            // SpinNail, and two seconds later the enemy must have lost exactly 35, leaving 965.
            Host.Wall(5f, 0f, 1f, 20f);
            Host.Press(p, "Q");
            Assert.Equal(1, Flying("SpinNail"));
            Host.Wait(2f);
            Assert.Equal(1000f - 35f, enemy.data.health, 1);

            // The enemy is moved behind the user and the aim turned left for the block move. The
            // aim is turned back right before E, which must again end at x = 9.
            enemy.transform.position = new Vector3(-3f, 0f, 0f);
            Host.Aim(p, -1f, 0f);
            float before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(0.3f);
            Assert.True(enemy.data.health < before);

            Host.Aim(p, 1f, 0f);
            Host.Press(p, "E");
            Assert.Equal(9f, p.transform.position.x, 1);

            enemy.transform.position = new Vector3(14f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "R");
            Host.Wait(0.6f);
            Assert.True(enemy.data.health < before);
        }

        [Fact]
        public void D4CSwapsPlacesSlipsBetweenDimensionsAndFiresItsRevolver()
        {
            var enemy = Enemy(30f);
            var p = WithStand("D4C");
            Host.Press(p, "Q");
            // While the enemy is at x = 30, Q must show the "no target" text. The half-second wait
            // comes before the second Q.
            Assert.Contains("Dimension swap: no target", Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text));

            enemy.transform.position = new Vector3(6f, 0f, 0f);
            Host.Wait(0.5f);
            Host.Press(p, "Q");
            // After the swap the user stands at 6 and the enemy at 0, trading their x positions.
            Assert.Equal(6f, p.transform.position.x, 1);
            Assert.Equal(0f, enemy.transform.position.x, 1);

            // After E, the enemy at x = 3 fires right at the user. After 0.3 s no ProjectileHit
            // may remain, the user must be at full health, and the user must carry DamageResist.
            Host.Press(p, "E");
            enemy.transform.position = new Vector3(3f, 0f, 0f);
            Host.Aim(enemy, 1f, 0f);
            Host.Press(enemy, "fire");
            Host.Wait(0.3f);
            Assert.Empty(Object.FindObjectsOfType<ProjectileHit>());
            Assert.Equal(p.data.maxHealth, p.data.health);
            Assert.NotNull(p.GetComponent<DamageResist>());

            // From x = 6 the user aims left at the enemy at x = 3. R must take 6×12 = 72, leaving
            // 928.
            Host.Aim(p, -1f, 0f);
            Host.Press(p, "R");
            Host.Wait(0.3f);
            Assert.Equal(1000f - 6 * 12f, enemy.data.health, 1);

            enemy.transform.position = new Vector3(4f, 0f, 0f);
            Host.Press(p, "block");
            Host.Wait(1f);
            // The block move adds 7×7 + 22 = 71 on top of the revolver damage, giving 857. No
            // multiplier applies in this test.
            Assert.Equal(1000f - 6 * 12f - 7f * 7 - 22f, enemy.data.health, 1);
        }

        [Fact]
        public void D4CLoveTrainTurnsHitsBackOnTheShooterAndThrowsSpearsAllRound()
        {
            var enemy = Enemy(5f);
            var p = WithStand("D4C Love Train");
            // Once E is active, the enemy's shot must leave the user untouched and instead take
            // 25×0.5 = 12.5 from the enemy, with the "MISFORTUNE ELSEWHERE" text shown.
            Host.Press(p, "E");
            Host.Aim(enemy, -1f, 0f);
            Host.Press(enemy, "fire");
            Host.Wait(0.3f);
            Assert.Equal(p.data.maxHealth, p.data.health);
            Assert.Equal(1000f - 25f * 0.5f, enemy.data.health, 1);
            Assert.Contains("MISFORTUNE ELSEWHERE", Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text));

            Host.Press(p, "Q");
            // Q swaps the two players' x positions, 0 and 5.
            Assert.Equal(5f, p.transform.position.x, 1);
            Assert.Equal(0f, enemy.transform.position.x, 1);

            float before = enemy.data.health;
            Host.Press(p, "R");
            // R must put exactly twelve LightSpear objects in flight, and together they must take
            // exactly 12 from the enemy within 0.4 s.
            Assert.Equal(12, Flying("LightSpear"));
            Host.Wait(0.4f);
            Assert.Equal(before - 12f, enemy.data.health, 1);

            // After the swap the user is at x = 5, so the enemy is placed at x = 3 on its left and
            // the aim is turned left. One second of block must take 8×9 + 26 = 98.
            Host.Aim(p, -1f, 0f);
            enemy.transform.position = new Vector3(3f, 0f, 0f);
            before = enemy.data.health;
            Host.Press(p, "block");
            Host.Wait(1f);
            Assert.Equal(before - 8f * 9 - 26f, enemy.data.health, 1);
        }
    }
}
