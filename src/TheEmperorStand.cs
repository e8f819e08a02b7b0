/*
 * A gun stand that leaves the player's gun out and bends that player's bullets toward enemies.
 * Update steers each of the player's moving projectiles toward the nearest enemy, turning slowly
 * by default and faster until curveUntil. Curving bullets does not set that time itself: it sends
 * an fx through StandNet, and OnFx moves curveUntil CurveTime seconds ahead when it handles that
 * fx. Other abilities fire volleys of tracers, including an ambush fired from beyond the target.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class TheEmperorStand : Stand
    {
        public const float CurveTime = 5f;
        private const float PassiveTurn = 1f;   // a slight curve always on, so shots home in a little
        private const float CurveTurn = 6f;     // and a strong one while Curving bullets is active
        private const float HomingRange = 12f;
        private const float AmbushRange = 20f;

        /// <summary>
        /// The effect id sent by Curving bullets and matched in OnFx; OnFx ignores any other id.
        /// </summary>
        private const int FxCurve = 3;

        private static readonly StandLook look = new StandLook
        {
            Key = "the_emperor", Head = HeadStyle.Plain,
            Body = new Color(0.85f, 0.7f, 0.35f), Glow = new Color(1f, 0.9f, 0.55f),
            Accent = new Color(0.35f, 0.3f, 0.35f), Detail = new Color(0.9f, 0.3f, 0.25f),
            Eye = new Color(1f, 0.85f, 0.4f),
        };

        /// <summary>
        /// The time until which CurveTurn applies. It starts at zero, so only the passive curve
        /// runs until the first fx arrives.
        /// </summary>
        private float curveUntil;

        public override string CardTitle => "The Emperor";
        public override StandLook Look => look;
        public override string Cry => "BANG";
        protected override float BodyScale => 0.7f;

        /// <summary>The Emperor is a gun, so the player's own gun is not holstered.</summary>
        public override bool HolstersGun => false;

        protected override void OnBlockMove(Vector2 dir)
        {
            // A quick draw: step out and fire a short volley.
            Lunge(dir);
            Volley(ProjectileKind.Tracer, dir, 10f, 3);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Curving bullets", 14f, delegate (Vector2 dir)
            {
                // The player's shots curve strongly for a while.
                StandNet.SendFx(player, FxCurve, dir, Pos);
            });

            AddAbility("Bullet fan", 8f, delegate (Vector2 dir)
            {
                Lunge(dir);
                Volley(ProjectileKind.Tracer, dir, 70f, 7);
            });

            AddAbility("Ambush", 12f, delegate
            {
                var target = NearestEnemy(AmbushRange);
                var at = (Vector2)target.transform.position;
                var direction = (at - Pos).normalized;
                // This places the shooter 4 units past the target, on the far side from the
                // player: a player at (0,0) and a target at (10,0) give (14,0). If that spot is
                // blocked, the code uses 4 units above the target without checking it again.
                var spot = at + direction * 4f;
                if (!StandPhysics.IsClear(spot, 0.3f, StandPhysics.ProjectileMask(player)))
                    spot = at + Vector2.up * 4f;

                StandNet.SendRing(spot, Look.Glow, 0.2f, 1.2f, 0.3f, false);
                Shout("THE EMPEROR!");
                // The volley starts at the chosen spot and is aimed back at the target.
                StandNet.SendVolley(player, ProjectileKind.Tracer, spot, Deg(at - spot), 20f, 3);
            }, canUse: EnemyWithin(AmbushRange));
        }

        protected override void OnFx(int fx, Vector2 dir, Vector2 at)
        {
            if (fx != FxCurve) return;
            curveUntil = Time.time + CurveTime;
            PopText.Spawn("THE BULLETS BEND!", at + Vector2.up * 2.5f, new Color(1f, 0.9f, 0.5f), 6f, 1.2f, Vector3.up * 0.5f);
        }

        /// <summary>Turns the player's rounds a little toward the nearest enemy each frame.</summary>
        protected override void Update()
        {
            base.Update();
            if (player == null || PlayerManager.instance == null) return;

            // RotateTowards reads this as radians per frame. At 60 frames per second the strong
            // curve turns a round 0.1 radians a frame, and the passive one about 0.017.
            float turn = (Time.time < curveUntil ? CurveTurn : PassiveTurn) * Time.deltaTime;

            foreach (var round in Object.FindObjectsOfType<ProjectileHit>())
            {
                if (round == null || round.ownPlayer != player) continue;
                var move = round.GetComponent<MoveTransform>();
                if (move == null || !move.enabled) continue;

                // The nearest enemy right now.
                Player target = null;
                // A round only homes on an enemy closer than HomingRange to the round itself, not
                // to the player.
                float best = HomingRange;
                foreach (var enemy in Enemies())
                {
                    float d = Vector2.Distance(enemy.transform.position, move.transform.position);
                    if (d < best) { best = d; target = enemy; }
                }
                if (target == null) continue;

                var velocity = (Vector2)move.velocity;
                var wanted = ((Vector2)target.transform.position - (Vector2)move.transform.position).normalized * velocity.magnitude;
                // A magnitude change of 0 keeps the round's speed; only its direction turns.
                move.velocity = Vector3.RotateTowards(velocity, wanted, turn, 0f);
            }
        }
    }
}
