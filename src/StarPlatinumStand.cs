/*
 * Defines Star Platinum: a block barrage, and a time stop sent through StandNet for StopTime
 * seconds. It also has a short Star Finger punch drawn as a line, and a lunge with a small volley
 * of bearings.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class StarPlatinumStand : Stand
    {
        /// <summary>
        /// Public so StarPlatinumCard can show the same duration the stand sends.
        /// </summary>
        public const float StopTime = 2.5f;
        private static readonly StandLook look = new StandLook
        {
            Key = "star_platinum", Head = HeadStyle.Hair,
            Body = new Color(0.42f, 0.36f, 0.86f), Glow = new Color(0.78f, 0.74f, 1f),
            Accent = new Color(0.12f, 0.1f, 0.25f), Detail = new Color(0.95f, 0.8f, 0.35f),
            Eye = new Color(0.85f, 1f, 1f),
        };

        public override string CardTitle => "Star Platinum";
        public override StandLook Look => look;

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 25f, 3.2f, 60f, null, 0f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Time stop", 25f, delegate
            {
                StandNet.SendTimeStop(player, StopTime);
            });

            AddAbility("Star Finger", 6f, delegate (Vector2 dir)
            {
                // The drawn line starts at the stand's position and runs 6 units along dir, scaled
                // by SizeScale.
                Line(Pos, Pos + dir * 6f * SizeScale, .5f);
                Shout("STAR FINGER!");
                Punch(dir, 30f, 6f, 12f, 18f);
            });

            AddAbility("Ball bearings", 5f, delegate (Vector2 dir)
            {
                Lunge(dir);
                Volley(ProjectileKind.Bearing, dir, 8f, 3);
            });
        }
    }
}
