using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// The Hand, Okuyasu Nijimura's Stand.
    ///
    /// It erases whatever its right hand passes over.
    /// </summary>
    public class TheHandStand : Stand
    {
        public const float SwipeReach = 3f;
        public const float SwipeArc = 70f;

        private static readonly StandLook look = new StandLook
        {
            Key = "the_hand", Head = HeadStyle.Plain,
            Body = new Color(0.3f, 0.45f, 0.85f), Glow = new Color(0.7f, 0.8f, 1f),
            Accent = new Color(0.85f, 0.75f, 0.3f), Detail = new Color(0.9f, 0.8f, 0.3f),
            Eye = new Color(0.95f, 0.95f, 1f),
        };

        public override string CardTitle => "The Hand";
        public override StandLook Look => look;
        public override string Cry => "ZA HANDO";

        protected override void OnBlockMove(Vector2 dir)
        {
            // A swipe hits anything in its arc and erases the bullets there.
            Punch(dir, 30f, SwipeReach, SwipeArc, 12f);
            // Erase reach is 3.5 scaled units, a little beyond the 3 unit swipe.
            StandNet.SendEraseBullets(player, Pos, dir, 3.5f * SizeScale, SwipeArc);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Pull", 9f, delegate
            {
                // Gated by EnemyWithin(12f), so a target is expected here.
                var target = NearestEnemy(12f);
                // Points from the stand toward the target; the target lands on this side.
                var toMe = ((Vector2)target.transform.position - Pos).normalized;

                // Come to rest just in front of the player, in clear space: the hand
                // drags someone back without burying them in a wall.
                var spot = StandPhysics.OpenSpot(Pos + toMe * 1.8f * SizeScale,
                    StandPhysics.BodyRadius(target), StandPhysics.Mask(target)) ?? Pos + Vector2.up * 1.6f;

                StandNet.SendRing(target.transform.position, new Color(0.1f, 0.1f, 0.2f, .9f), 1.5f, .1f, .35f, true);
                Shout("ZA HANDO!", target.transform.position + Vector3.up * 2f);
                // SendMove places the target directly at the spot instead of pushing it.
                StandNet.SendMove(target, spot);
            }, canUse: EnemyWithin(12f));

            AddAbility("Erase dash", 6f, delegate (Vector2 dir)
            {
                var spot = StandPhysics.FurthestClear(player, dir, 8f, false);
                // A null result means no clear spot; the dash is then skipped.
                if (spot != null) Teleport(spot.Value, 0);
            });

            AddAbility("Erase all around", 14f, delegate (Vector2 dir)
            {
                StandNet.SendRing(Pos, new Color(0.1f, 0.1f, 0.2f, .9f), .5f, 6f, .4f, true);
                // A 180 degree arc passed with dir; the ring drawn suggests all around.
                StandNet.SendEraseBullets(player, Pos, dir, 6f * SizeScale, 180f);
                // Enemies within 4 units are shoved outward from the stand.
                foreach (var target in EnemiesWithin(4f))
                    StandNet.SendPush(target, ((Vector2)target.transform.position - Pos).normalized * 25f + Vector2.up * 6f, .2f);
            });
        }
    }
}
