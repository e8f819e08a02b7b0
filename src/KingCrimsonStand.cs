/*
 * King Crimson pairs a strong block punch with three abilities. One erases time and can also be
 * used during stopped time, one combines a short resist with a speed buff, and one teleports the
 * user behind the nearest enemy and strikes.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class KingCrimsonStand : Stand
    {
        public const float EraseTime = 2.5f;

        private static readonly StandLook look = new StandLook
        {
            Key = "king_crimson",
            Head = HeadStyle.Crest,
            Body = new Color(0.85f, 0.15f, 0.22f),
            Glow = new Color(1f, 0.5f, 0.55f),
            Accent = new Color(0.95f, 0.9f, 0.9f),
            Detail = new Color(0.95f, 0.95f, 0.95f),
            Eye = new Color(0.1f, 0.9f, 0.4f)
        };

        public override string CardTitle => "King Crimson";
        public override StandLook Look => look;
        public override string Cry => "KING CRIMSON";
        protected override Color CryColor => new Color(1f, 0.3f, 0.35f);

        protected override void OnBlockMove(Vector2 dir)
        {
            Punch(dir, 45f, 2.6f, 50f, 30f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Erase time", 20f,
                dir =>
                {
                    // Allowed in stopped time, and takes no condition, so it can be used at any time.
                    StandNet.SendTimeErase(player, EraseTime);
                }, null, inStoppedTime: true);

            AddAbility("Epitaph", 16f,
                dir =>
                {
                    Shout("EPITAPH");
                    Resist(0.5f, 3f);
                    StandNet.SendSpeed(player, 1.3f, 3f);
                });

            AddAbility("Behind you", 12f,
                dir =>
                {
                    Player target = NearestEnemy(12f);
                    Vector2 tpos = target.transform.position;
                    // toward points from the user to the target. If both stand on the same point,
                    // Unity's normalized returns zero, so every candidate spot below lands on the
                    // target and the hit has no direction.
                    Vector2 toward = (tpos - Pos).normalized;
                    int mask = StandPhysics.Mask(player);
                    float radius = StandPhysics.BodyRadius(player);
                    // Tries a spot 1.6 units past the target on the far side first, then 1.6 units
                    // on the user's side. As a last resort it uses 1.6 units straight above the
                    // target, without checking for space.
                    Vector2 behind = StandPhysics.OpenSpot(tpos + toward * 1.6f, radius, mask)
                        ?? StandPhysics.OpenSpot(tpos - toward * 1.6f, radius, mask)
                        ?? tpos + Vector2.up * 1.6f;
                    Teleport(behind);
                    // -toward sends the target back the way the user came, which is away from the
                    // user when the far-side spot was used.
                    Hit(target, -toward, 35f);
                    StandNet.SendPush(target, -toward * 20f + Vector2.up * 6f, 0.18f);
                    Shout("YOU'RE ALREADY DEAD", tpos + Vector2.up * 2.5f);
                }, EnemyWithin(12f));
        }
    }
}
