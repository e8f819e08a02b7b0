using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Stone Free, Jolyne Cujoh's Stand.
    ///
    /// It can unravel into string: reel yourself toward a wall or snap an enemy
    /// toward you, or lay a net over a target to hold them in place.
    /// </summary>
    public class StoneFreeStand : Stand
    {
        public const float StringRange = 14f;

        private static readonly StandLook look = new StandLook
        {
            Key = "stone_free", Head = HeadStyle.Pompadour,
            Body = new Color(0.3f, 0.6f, 0.85f), Glow = new Color(0.7f, 0.9f, 1f),
            Accent = new Color(0.15f, 0.35f, 0.55f), Detail = new Color(0.95f, 0.85f, 0.3f),
            Eye = new Color(0.95f, 0.95f, 1f),
        };

        public override string CardTitle => "Stone Free";
        public override StandLook Look => look;

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 22f, 3.2f, 60f, null, 0f);
        }

        protected override void DefineAbilities()
        {
            // Cooldown 6 seconds; Grapple picks between pulling an enemy and pulling the player.
            AddAbility("String grapple", 6f, Grapple);

            AddAbility("String net", 12f, delegate
            {
                // Nets only enemies within 9 units, matching the EnemyWithin gate.
                var target = NearestEnemy(9f);
                Line(Pos, target.transform.position, .35f);
                StandNet.SendRing(target.transform.position, new Color(0.6f, 0.85f, 1f, 0.9f), 1.8f, 0.8f, 0.5f, false);
                StandNet.SendStun(target, 1.2f);
                StandNet.SendSlow(target, 0.8f);
            }, canUse: EnemyWithin(9f));

            AddAbility("Unravel", 16f, delegate
            {
                Shout("STONE FREE!");
                // 30% of damage gets through for 2.5 seconds.
                Resist(0.3f, 2.5f);
            });
        }

        /// <summary>
        /// A line of string reels one body toward the other: the enemy toward the
        /// player, or the player toward a wall.
        /// </summary>
        private void Grapple(Vector2 dir)
        {
            var origin = Pos;
            // Range grows with the stand's size; with SizeScale 1 it is 14 units.
            float range = StringRange * SizeScale;
            Player victim = null;
            // best shrinks as closer enemies are found, so the nearest one along the line wins.
            float best = range;
            foreach (var enemy in Enemies())
            {
                var rel = (Vector2)enemy.transform.position - origin;
                float along = Vector2.Dot(rel, dir);
                // Skip enemies behind the origin or beyond the current best distance.
                if (along < 0f || along > best) continue;
                // Reject anything too far off to either side of the line.
                if ((rel - dir * along).magnitude > 1f + enemy.transform.localScale.x * .4f) continue;
                victim = enemy;
                best = along;
            }

            var strikePoint = origin + dir * range;
            bool struck = false;
            // Only the first solid hit matters; non-solid colliders are skipped.
            foreach (var hit in Physics2D.RaycastAll(origin, dir, range, StandPhysics.Mask(player)))
            {
                if (!StandPhysics.IsSolid(hit.collider)) continue;
                if (victim != null && hit.distance < best) victim = null;  // a wall stops the string first
                strikePoint = hit.point;
                struck = true;
                break;
            }

            // An enemy is pulled back toward the player; failing that, a wall reels the player
            // toward it; with neither, only the line is drawn.
            if (victim != null)
            {
                strikePoint = victim.transform.position;
                StandNet.SendPush(victim, -dir * 32f + Vector2.up * 6f, .25f);
            }
            else if (struck)
            {
                StandNet.SendPush(player, dir * 34f, .3f);
            }

            Lunge(dir);
            Line(origin, strikePoint, .35f);
        }
    }
}
