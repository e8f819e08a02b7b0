/*
 * Made in Heaven is a speed stand. The block move dashes along a clear line and strikes enemies
 * near the path, which DistanceToSegment measures. The abilities speed up allies, including the
 * user, and slow enemies; they also add a punch barrage and a knife volley.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    public class MadeInHeavenStand : Stand
    {
        public const float DashDistance = 7f;
        public const float DashDamage = 25f;

        private static readonly StandLook look = new StandLook
        {
            Key = "made_in_heaven",
            Head = HeadStyle.Crest,
            Body = new Color(0.92f, 0.92f, 0.95f),
            Glow = new Color(0.8f, 0.95f, 1f),
            Accent = new Color(0.3f, 0.3f, 0.35f),
            Detail = new Color(0.4f, 0.8f, 0.5f),
            Eye = new Color(0.2f, 0.2f, 0.25f)
        };

        public override string CardTitle => "Made in Heaven";
        public override StandLook Look => look;
        public override string Cry => "!!";
        public override int BarrageHits => 12;
        public override float HitInterval => 0.04f;

        protected override void OnBlockMove(Vector2 dir)
        {
            Vector2 start = Pos;
            // If no clear destination is found, the dash ends here with no damage and no movement.
            Vector2? dest = StandPhysics.FurthestClear(player, dir, DashDistance, throughWalls: false);
            if (!dest.HasValue)
            {
                return;
            }

            foreach (Player enemy in new List<Player>(Enemies()))
            {
                // An enemy counts as on the path when it lies within 1.2 units, plus 0.4 times its
                // horizontal scale, of the start-to-destination segment. This check runs before
                // the user moves.
                if (DistanceToSegment(enemy.transform.position, start, dest.Value) > 1.2f + enemy.transform.localScale.x * 0.4f)
                {
                    continue;
                }
                Hit(enemy, dir, DashDamage);
                // (-dir.y, dir.x) is dir turned 90 degrees anticlockwise. Dashing right with dir
                // (1, 0) gives (0, 10) + (0, 6), a push of (0, 16).
                StandNet.SendPush(enemy, new Vector2(-dir.y, dir.x) * 10f + Vector2.up * 6f, 0.15f);
            }
            Teleport(dest.Value);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Accelerate", 25f,
                dir =>
                {
                    Ring(Pos, 0.5f, 25f, 0.8f);
                    StandNet.SendShout(Pos + Vector2.up * 2.5f, "MADE IN HEAVEN!", new Color(0.85f, 0.95f, 1f), 9f);
                    foreach (Player ally in new List<Player>(Allies(includeSelf: true)))
                    {
                        StandNet.SendSpeed(ally, 1.8f, 6f);
                    }
                    foreach (Player enemy in new List<Player>(Enemies()))
                    {
                        StandNet.SendSlow(enemy, 0.8f);
                    }
                });

            AddAbility("Barrage", 6f,
                dir =>
                {
                    Barrage(dir, 5f, 20f, 3.2f, 60f);
                });

            AddAbility("Knife storm", 10f,
                dir =>
                {
                    Lunge(dir);
                    Volley(ProjectileKind.Knife, dir, 50f, 9);
                });
        }

        private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            // Projects p onto the segment and clamps t to the range 0 to 1. The 0.0001 floor stops
            // a zero-length dash from dividing by zero and makes t = 0 in that case. With a =
            // (0,0) and b = (4,0), p = (2,1) gives t = 0.5 and a distance of 1, while p = (6,1)
            // clamps to b and gives about 2.24.
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / Mathf.Max(0.0001f, ab.sqrMagnitude));
            return Vector2.Distance(p, a + ab * t);
        }
    }
}
