/*
 * Defines Spice Girl: a barrage whose final hit knocks the target upward, and a ranged Soften that
 * slows the nearest enemy and launches them away. It also has a timed resist and a Spring that
 * pushes the user's own player.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Spice Girl, Trish Una's Stand.
    ///
    /// It softens an enemy so they bounce away, softens its own body against
    /// blows, and springs.
    /// </summary>
    public class SpiceGirlStand : Stand
    {
        /// <summary>
        /// Soften uses this both to search for a target and in its canUse gate, so the two ranges
        /// stay equal.
        /// </summary>
        private const float SoftenRange = 10f;

        private static readonly StandLook look = new StandLook
        {
            Key = "spice_girl", Head = HeadStyle.Helmet,
            Body = new Color(0.95f, 0.55f, 0.72f), Glow = new Color(1f, 0.78f, 0.88f),
            Accent = new Color(0.95f, 0.85f, 0.35f), Detail = new Color(0.3f, 0.25f, 0.4f),
            Eye = new Color(0.3f, 0.9f, 0.6f),
        };

        public override string CardTitle => "Spice Girl";
        public override StandLook Look => look;
        public override string Cry => "WANNABE";
        protected override Color CryColor => new Color(1f, 0.7f, 0.85f);

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 6f, 20f, 3f, 60f, delegate(Player target, bool last)
            {
                // Only the last hit of the barrage pushes; with dir (1,0) the push is (10,30),
                // mostly upward.
                if (last) StandNet.SendPush(target, dir * 10f + Vector2.up * 30f, .2f);
            }, 0f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Soften", 10f, delegate
            {
                var target = NearestEnemy(SoftenRange);
                // This points from the player to the target, so the push below always carries the
                // target further away; a target straight to the right gets (12,38).
                var away = ((Vector2)target.transform.position - Pos).normalized;
                Ring(target.transform.position, .4f, 2.5f, 0.5f);
                Shout("SOFT!", target.transform.position + Vector3.up * 2f);
                StandNet.SendSlow(target, 0.8f);
                StandNet.SendPush(target, away * 12f + Vector2.up * 38f, .3f);
            }, canUse: EnemyWithin(SoftenRange));

            AddAbility("Soft body", 16f, delegate
            {
                Shout("SPICE GIRL!");
                Resist(0.4f, 3f);
            });

            AddAbility("Spring", 7f, delegate (Vector2 dir)
            {
                Ring(Pos, .3f, 2f, 0.3f);
                // The push goes to the user's own player, giving a jump along dir; aiming right
                // gives (26,14).
                StandNet.SendPush(player, dir * 26f + Vector2.up * 14f, .3f);
            });
        }
    }
}
