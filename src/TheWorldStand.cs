/*
 * The base The World stand: its block starts a twelve-hit MUDA barrage, and its four abilities
 * throw knives, step to a clear point, drop a road roller on the nearest enemy and stop time for
 * StopTime seconds. TheWorldOverHeavenStand derives from it and overrides most of these values.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TheWorldStand : Stand
    {
        public override string CardTitle => "The World";
        private static readonly StandLook look = new StandLook
        {
            Key = "the_world",
            Head = HeadStyle.Helmet,
            Body = new Color(0.95f, 0.78f, 0.30f),
            Glow = new Color(1f, 0.95f, 0.60f),
            Accent = new Color(0.85f, 0.60f, 0.15f),
            Detail = new Color(0.30f, 0.80f, 0.50f),
            Eye = new Color(0.20f, 0.90f, 0.40f),
        };
        public override StandLook Look => look;

        public override string Cry => "MUDA";

        public override int BarrageHits => 12;
        public override float HitInterval => 0.05f;

        public const float StopTime = 3f;

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 6f, 25f, 3.2f, 60f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Knife throw", 6f, dir =>
            {
                Lunge(dir); Volley(ProjectileKind.Knife, dir, 30f, 7);
            });
            AddAbility("Stopped-time step", 7f, dir =>
            {
                // If no clear point is found within 8 units, the ability does nothing, with no
                // shout and no teleport.
                var p = StandPhysics.FurthestClear(player, dir, 8f, false);
                if (!p.HasValue) return;
                Shout("WRYYY"); Teleport(p.Value);
            });
            AddAbility("Road roller", 20f, dir =>
            {
                // Looks up the nearest enemy within the same 14 units given to EnemyWithin as the
                // ability's last argument.
                var enemy = NearestEnemy(14f);
                StandNet.SendDrop(player, enemy.transform.position, 2.6f,
                    0.8f, 50f, 1f);
            }, EnemyWithin(14f));
            AddAbility("Za Warudo", 28f, dir =>
            {
                StandNet.SendTimeStop(player, StopTime);
            });
        }
    }
}
