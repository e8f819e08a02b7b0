/*
 * Defines Sticky Fingers: a block barrage and three aimed abilities. Zipper teleports to the
 * furthest clear spot along the aim, and Zipper punch stuns each player it hits and marks them
 * with a white line. Hide in a zipper is a short resist, shown as a line across the user.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class StickyFingersStand : Stand
    {
        private static readonly StandLook look = new StandLook
        {
            Key = "sticky_fingers", Head = HeadStyle.Helmet,
            Body = new Color(0.35f, 0.5f, 0.9f), Glow = new Color(0.75f, 0.85f, 1f),
            Accent = new Color(0.9f, 0.9f, 0.95f), Detail = new Color(0.95f, 0.8f, 0.3f),
            Eye = new Color(0.9f, 0.9f, 1f)
        };

        public override string CardTitle => "Sticky Fingers";
        public override StandLook Look => look;
        public override string Cry => "ARI";
        protected override Color CryColor => new Color(0.7f, 0.85f, 1f);

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 20f, 3.2f, 60f, null, 0f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Zipper", 7f, delegate (Vector2 dir)
            {
                var spot = StandPhysics.FurthestClear(player, dir, 9f, true);
                // FurthestClear gives no spot when nothing along the aim is clear; the ability
                // then does nothing, not even the shout.
                if (spot == null) return;
                Shout("STICKY FINGERS!");
                Teleport(spot.Value, 1);
            });

            AddAbility("Zipper punch", 7f, delegate (Vector2 dir)
            {
                // Punch returns the players it hit, so each of them gets the stun and the zipper
                // line; on a miss only the shout happens.
                foreach (var target in Punch(dir, 25f, 2.8f, 60f, 8f))
                {
                    StandNet.SendStun(target, .8f);
                    StandNet.SendLine((Vector2)target.transform.position + Vector2.left,
                        (Vector2)target.transform.position + Vector2.right, 1, Color.white, 1f, .8f);
                }
                Shout("ARRIVEDERCI!");
            });

            AddAbility("Hide in a zipper", 16f, delegate (Vector2 dir)
            {
                StandNet.SendLine(Pos + Vector2.left * 1.2f, Pos + Vector2.right * 1.2f, 1, Color.white, 1f, 1.5f);
                Resist(0f, 1.5f);
            });
        }
    }
}
