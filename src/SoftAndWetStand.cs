/*
 * Defines the Soft & Wet stand: its fixed colour scheme, a barrage used on block, and three
 * abilities registered with cooldowns. Two of the abilities are aimed along a direction, and
 * Plunder picks the nearest enemy. Effects on other players are sent through StandNet rather than
 * applied here.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class SoftAndWetStand : Stand
    {
        /// <summary>
        /// Plunder uses this range both to search for a target and in its canUse gate, so the
        /// ability is only offered when an enemy is close enough for the search to find.
        /// </summary>
        private const float PlunderRange = 10f;

        private static readonly StandLook look = new StandLook
        {
            Key = "soft_and_wet", Head = HeadStyle.Ears,
            Body = new Color(0.94f, 0.94f, 0.97f), Glow = new Color(0.82f, 0.92f, 1f),
            Accent = new Color(0.35f, 0.5f, 0.85f), Detail = new Color(0.95f, 0.45f, 0.6f),
            Eye = new Color(0.3f, 0.75f, 0.95f),
        };

        public override string CardTitle => "Soft & Wet";
        public override StandLook Look => look;
        protected override Color CryColor => new Color(0.8f, 0.9f, 1f);

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 22f, 3.2f, 60f, null, 0f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Soap bubbles", 8f, delegate(Vector2 dir)
            {
                Lunge(dir);
                Volley(ProjectileKind.Bubble, dir, 50f, 4);
            });

            AddAbility("Plunder", 12f, delegate
            {
                var target = NearestEnemy(PlunderRange);
                // The line, ring and floating text only show the hit; the silence and slow sent
                // after them carry the actual effect to the target.
                StandNet.SendLine(Pos, target.transform.position, 0, Look.Glow, .25f, .4f);
                StandNet.SendRing(target.transform.position, new Color(0.8f, 0.9f, 1f, 0.9f), 0.3f, 1.6f, 0.4f, false);
                Shout("PLUNDERED!", target.transform.position + Vector3.up * 2f);
                // Silence lasts 2.5 seconds; the slow of 0.7 takes no duration here.
                StandNet.SendSilence(target, 2.5f); StandNet.SendSlow(target, 0.7f);
            }, canUse: EnemyWithin(PlunderRange));

            AddAbility("Go Beyond", 14f, delegate(Vector2 dir)
            {
                Lunge(dir);
                Shout("GO BEYOND");
                Volley(ProjectileKind.GoBeyond, dir, 0f, 1);
            });
        }
    }
}
