/*
 * Presses each time-related Stand's block move and abilities, then reads back health, position,
 * stun, slow, movement speed, added components and on-screen text. The asserts here start enemies
 * from 100 health unless a test raises it. Put resets a player's position and health between
 * steps, so each ability is measured from a known state. Some tests add a second Stand user with a
 * pad and press its DPad buttons, to check how one time stop treats another Stand user and how two
 * stops overlap.
 */
using System.Linq;
using BizarreJoJoStands;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The Stands that bend time: each one's block move and abilities, pressed as a player would.</summary>
    public class TimeStandTests : GameTest
    {
        /// <summary>
        /// Writes the position on the z = 0 plane and overwrites health, 100 by default. Callers
        /// pass the current health when they want to move a player without healing it.
        /// </summary>
        private static void Put(Player p, float x, float y = 0f, float health = 100f)
        {
            p.transform.position = new Vector3(x, y, 0f);
            p.data.health = health;
        }

        [Fact]
        public void StarPlatinumBarragesStopsTimeForAllButTheWorldAndStrikesWithFingerAndBearings()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            // A The World user is added far left at x = −20, with the same 1 argument the enemy
            // was added with, to check that Star Platinum's stop leaves it free to act.
            var world = WithStand("The World", -20f, 1, pad: true);
            var p = WithStand("Star Platinum");
            // The block move must also push the physics box past x = 2, and it leaves the enemy at
            // 100 − 9×7 − 25 = 12.
            Host.Box(1f, 1f);
            Host.Press(p, "block");
            Host.Wait(0.8f);
            Assert.Equal(100f - 9 * 7f - 25f, enemy.data.health, 1);
            Assert.True(Object.FindObjectOfType<NetworkPhysicsObject>().transform.position.x > 2f);

            Put(enemy, 3f);
            // The enemy fires before Q so that a live projectile exists. During the stop the
            // enemy's position must not change over 0.5 s and the shot's MoveTransform must be
            // disabled, while the The World user still moves to x = −12. After another 2.2 s the
            // enemy must be free.
            Host.Press(enemy, "fire");
            Host.Press(p, "Q");
            Assert.True(TimeStop.IsFrozen(enemy));
            var pinned = enemy.transform.position;
            Host.Wait(0.5f);
            Assert.Equal(pinned, enemy.transform.position);
            Assert.False(Object.FindObjectOfType<ProjectileHit>().GetComponent<MoveTransform>().enabled);
            Assert.False(TimeStop.IsFrozen(world));
            Host.Press(world, "DPadLeft");
            Assert.Equal(-12f, world.transform.position.x, 1);
            Host.Wait(2.2f);
            Assert.False(TimeStop.IsFrozen(enemy));

            Put(enemy, 4f);
            Host.Press(p, "E");
            // E must leave 70 at once. R must leave 100 − 3×12 = 64 after 0.3 s.
            Assert.Equal(70f, enemy.data.health, 1);
            Put(enemy, 3f);
            Host.Press(p, "R");
            Host.Wait(0.3f);
            Assert.Equal(100f - 3 * 12f, enemy.data.health, 1);
        }

        [Fact]
        public void TheWorldBarragesThrowsKnivesStepsDropsARoadRollerAndStopsTime()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            // Health is raised to 500 so the block move's (11×6 + 25)×1.15 = 104.65 is measured in
            // full, leaving 395.35.
            enemy.data.maxHealth = enemy.data.health = 500f;
            var p = WithStand("The World");
            Host.Press(p, "block");
            Host.Wait(0.8f);
            Assert.Equal(500f - (11 * 6f + 25f) * 1.15f, enemy.data.health, 1);

            // Put drops the enemy back to 100. Q must do some damage within 0.3 s, and E must then
            // leave the user at x = 8.
            Put(enemy, 3f);
            Host.Press(p, "Q");
            Host.Wait(0.3f);
            Assert.True(enemy.data.health < 100f);
            Host.Press(p, "E");
            Assert.Equal(8f, p.transform.position.x, 1);

            Put(p, 0f);
            Put(enemy, 5f);
            Host.Press(p, "R");
            Host.Wait(0.9f);
            // R must leave 100 − 50×1.15 = 42.5 after 0.9 s and stun the enemy. T must then freeze
            // it.
            Assert.Equal(100f - 50f * 1.15f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);
            Host.Press(p, "T");
            Assert.True(TimeStop.IsFrozen(enemy));

            // A second stop begun inside the first keeps the enemy held.
            var ally = WithStand("Star Platinum", -3f, 0, pad: true);
            Host.Press(ally, "DPadDown");
            Host.Wait(0.1f);
            Assert.True(TimeStop.IsFrozen(enemy));
        }

        [Fact]
        public void TheWorldOverHeavenHoldsAReflectingBarrageAndStrikesOverwritesAndStopsTime()
        {
            // The target stands below the line at y = −1.5, and the shooter at x = 6 fires left.
            // Holding block for 1.5 s must cost the shooter 25 of its 100, and the target must
            // lose health within the next 0.4 s.
            var target = Host.AddPlayer(1, 2f, -1.5f);
            target.data.maxHealth = target.data.health = 1000f;
            var shooter = Host.AddPlayer(1, 6f, 0f);
            Host.Aim(shooter, -1f, 0f);
            var p = WithStand("The World Over Heaven");
            Host.Press(shooter, "fire");
            Host.Press(p, "block", 1.5f);
            Assert.Equal(75f, shooter.data.health);
            float held = target.data.health;
            Host.Wait(0.4f);
            Assert.True(target.data.health < held);

            Host.Wait(1f);
            // The target is reset to x = 3 with 500 health so Q's damage is easy to see.
            Put(target, 3f, 0f, 500f);
            Host.Press(p, "Q");
            Host.Wait(0.3f);
            Assert.True(target.data.health < 500f);
            Host.Press(p, "E");
            // E must hit the shooter, not the target: 75 − 35×1.25 = 31.25, and stun it.
            Assert.Equal(75f - 35f * 1.25f, shooter.data.health, 1);
            Assert.True(shooter.data.isStunned);

            Put(target, 2f);
            // The user is dropped to 50 before R. R must raise it to 80, take 50×1.25 = 62.5 from
            // the target and add StandSilence to the target.
            p.data.health = 50f;
            Host.Press(p, "R");
            Assert.Equal(100f - 50f * 1.25f, target.data.health, 1);
            Assert.NotNull(target.GetComponent<StandSilence>());
            Assert.Equal(80f, p.data.health);
            Host.Press(p, "T");
            Assert.True(TimeStop.IsFrozen(target));
        }

        [Fact]
        public void KingCrimsonChopsErasesTimeOutOfAStopAndUsesEpitaphAndBehindYou()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var world = WithStand("The World", -20f, 1, pad: true);
            var p = WithStand("King Crimson");
            Host.Press(p, "block");
            // The block move lands at once: 100 − 45×1.1 = 50.5.
            Assert.Equal(100f - 45f * 1.1f, enemy.data.health, 1);

            // The pad user's DPadUp freezes the King Crimson user. Q must end that freeze without
            // leaving a stun, and a shot fired at the user 0.2 s later must leave its health at
            // 100.
            Host.Press(world, "DPadUp");
            Assert.True(TimeStop.IsFrozen(p));
            Host.Press(p, "Q");
            Assert.False(TimeStop.IsFrozen(p));
            Assert.False(p.data.isStunned);
            Put(enemy, 3f);
            Host.Aim(enemy, -1f, 0f);
            Host.Press(enemy, "fire");
            Host.Wait(0.2f);
            Assert.Equal(100f, p.data.health);

            Host.Press(p, "E");
            Assert.NotNull(p.GetComponent<DamageResist>());
            // E must add DamageResist and set movement speed to 1.3.
            Assert.Equal(1.3f, p.data.stats.movementSpeed, 2);
            Put(enemy, 6f);
            // With the enemy at x = 6, R must carry the user past it and take 35×1.1 = 38.5,
            // leaving 61.5.
            Host.Press(p, "R");
            Assert.True(p.transform.position.x > 6f);
            Assert.Equal(100f - 35f * 1.1f, enemy.data.health, 1);
        }

        [Fact]
        public void MadeInHeavenDashesAcceleratesAlliesSlowsEnemiesBarragesAndThrowsKnives()
        {
            var enemy = Host.AddPlayer(1, 3f, 0.5f);
            var ally = Host.AddPlayer(0, -3f, 0f);
            var p = WithStand("Made in Heaven");
            Host.Press(p, "block");
            // The block dash carries the user from 0 to x = 7, past the enemy at x = 3, and takes
            // 25 on the way.
            Assert.Equal(7f, p.transform.position.x, 1);
            Assert.Equal(75f, enemy.data.health, 1);

            Host.Press(p, "Q");
            // Q must lift the ally's movement speed to 1.8, add SpeedBoost to the user and slow
            // the enemy by more than 0.7.
            Assert.Equal(1.8f, ally.data.stats.movementSpeed, 2);
            Assert.NotNull(p.GetComponent<SpeedBoost>());
            Assert.True(enemy.data.stats.slow > 0.7f);

            // The user's current health is passed back so that only its position is reset.
            Put(p, 0f, 0f, p.data.health);
            Put(enemy, 2f);
            Host.Press(p, "E");
            Host.Wait(0.7f);
            // E must take 11×5 + 20 = 75 within 0.7 s, leaving 25.
            Assert.Equal(100f - 11 * 5f - 20f, enemy.data.health, 1);
            Put(enemy, 3f);
            Host.Press(p, "R");
            Host.Wait(0.3f);
            Assert.True(enemy.data.health < 100f);
        }

        [Fact]
        public void CMoonLaunchesReversesGravityPullsInAndTurnsInsideOut()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("C-Moon");
            Host.Press(p, "block");
            Host.Wait(0.2f);
            // Within 0.2 s the block move must take 25, lift the enemy above y = 1 and slow it by
            // more than 0.3.
            Assert.Equal(75f, enemy.data.health, 1);
            Assert.True(enemy.transform.position.y > 1f);
            Assert.True(enemy.data.stats.slow > 0.3f);

            Put(enemy, 5f);
            Host.Press(p, "Q");
            Host.Wait(0.5f);
            // Q must send the enemy above y = 5. After a 1.2 s pause, E must pull the enemy from x
            // = 6 to inside x = 4.
            Assert.True(enemy.transform.position.y > 5f);
            Host.Wait(1.2f);
            Put(enemy, 6f);
            Host.Press(p, "E");
            Host.Wait(0.2f);
            Assert.True(enemy.transform.position.x < 4f);

            Put(enemy, 3f);
            Host.Press(p, "R");
            // R must leave 65 and stun the enemy, with no wait.
            Assert.Equal(65f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);
        }

        [Fact]
        public void WhitesnakeStunsStealsTheEnemysStandDiscMeltsAndThrowsDiscs()
        {
            var enemy = WithStand("Star Platinum", 2f, 1, pad: true);
            var p = WithStand("Whitesnake");
            Host.Press(p, "block");
            // This enemy is a Star Platinum user starting at 125, so the block move's 18 leaves
            // 107.
            Assert.Equal(125f - 18f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);

            Put(enemy, 4f);
            Host.Press(p, "Q");
            Host.Wait(0.7f);
            // After Q, the enemy's DPadLeft press must leave cooldown slot 1 at 0, and the "Stand
            // disc stolen!" text must appear.
            Host.Press(enemy, "DPadLeft");
            Assert.Equal(0f, enemy.GetComponent<Stand>().CooldownLeft(1));
            Assert.Contains("Stand disc stolen!", Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text));

            Put(enemy, 4f);
            Host.Press(p, "E");
            Host.Wait(0.9f);
            // Put resets the enemy to 100, so E costs 7.5 and R at x = 8 costs 6. R must also stun
            // and silence the enemy.
            Assert.Equal(92.5f, enemy.data.health, 1);
            Put(enemy, 8f);
            Host.Press(p, "R");
            Host.Wait(0.4f);
            Assert.Equal(94f, enemy.data.health, 1);
            Assert.True(enemy.data.isStunned);
            Assert.NotNull(enemy.GetComponent<StandSilence>());
        }

        [Fact]
        public void KillerQueenBombsWhatItTouchesOrTheGroundAndSendsTankAndCat()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Killer Queen");
            Host.Press(p, "Q");
            // Q with nothing touched first must show "Detonate: no target". After the block move,
            // Q must leave 100 − 18 − 55 = 27.
            Assert.Contains("Detonate: no target", Object.FindObjectsOfType<TextMeshPro>().Select(t => t.text));
            Host.Press(p, "block");
            Host.Wait(0.5f);
            Host.Press(p, "Q");
            Assert.Equal(100f - 18f - 55f, enemy.data.health, 1);

            // The enemy is moved out to x = 20 during the next block move and brought back to x =
            // 2 only afterward. Q must then take 55, leaving 45.
            Put(enemy, 20f);
            Host.Wait(1.5f);
            Host.Press(p, "block");
            Put(enemy, 2f);
            Host.Press(p, "Q");
            Assert.Equal(45f, enemy.data.health, 1);
            Host.Wait(0.5f);

            Put(enemy, 6f);
            Host.Press(p, "E");
            Host.Wait(1f);
            // E must take 40 within one second. R is only required to do some damage.
            Assert.Equal(60f, enemy.data.health, 1);
            Put(enemy, 5f);
            Host.Press(p, "R");
            Host.Wait(1f);
            Assert.True(enemy.data.health < 100f);
        }

        [Fact]
        public void BitesTheDustBlastsNearbyEnemiesAndLoopsItsUserBackInTime()
        {
            var enemy = Host.AddPlayer(1, 2f, 0f);
            var p = WithStand("Killer Queen: Bites the Dust");
            // The four-second wait comes before Put moves the user to (0, 5) with 50 health and
            // places the enemy at (3, 5). R must leave the enemy at 60 and put the user back at
            // (0, 0) with 115 health.
            Host.Wait(4f);
            Put(p, 0f, 5f, 50f);
            Put(enemy, 3f, 5f);
            Host.Press(p, "R");
            Assert.Equal(60f, enemy.data.health, 1);
            Assert.Equal(Vector2.zero, (Vector2)p.transform.position);
            Assert.Equal(115f, p.data.health);
        }
    }
}
