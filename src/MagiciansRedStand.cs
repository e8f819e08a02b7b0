/*
 * Magician's Red is a fire stand. The block move fires a three-fireball volley. The abilities stun
 * and burn the nearest enemy, fire a full ring of fireballs around the user, and breathe flame
 * into a forward arc, with burn strength scaled by DamageStat.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    public class MagiciansRedStand : Stand
    {
        private static readonly StandLook look = new StandLook
        {
            Key = "magicians_red",
            Head = HeadStyle.Bird,
            Body = new Color(0.9f, 0.35f, 0.2f),
            Glow = new Color(1f, 0.7f, 0.3f),
            Accent = new Color(0.95f, 0.6f, 0.15f),
            Detail = new Color(1f, 0.85f, 0.3f),
            Eye = new Color(1f, 0.95f, 0.5f)
        };

        public override string CardTitle => "Magician's Red";
        public override StandLook Look => look;

        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            Shout("CROSSFIRE HURRICANE!");
            Volley(ProjectileKind.Fireball, dir, 20f, 3);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Red Bind", 16f,
                dir =>
                {
                    Player target = NearestEnemy(10f);
                    StandNet.SendRing(target.transform.position, new Color(1f, 0.4f, 0.1f, 0.9f), 2.5f, 0.8f, 0.5f, false);
                    Shout("RED BIND!", (Vector2)target.transform.position + Vector2.up * 2f);
                    StandNet.SendStun(target, 1.4f);
                    // The burn strength is 8 times DamageStat, and 3 is passed as Burn.Apply's
                    // last argument.
                    Burn.Apply(player, target, 8f * DamageStat, 3f);
                }, EnemyWithin(10f));

            AddAbility("Hurricane Special", 12f,
                dir =>
                {
                    Shout("CROSSFIRE HURRICANE SPECIAL!");
                    // Fires eight fireballs over a full circle, using dir's angle from Deg as the
                    // offset.
                    StandNet.SendVolley(player, ProjectileKind.Fireball, Pos, Deg(dir), 360f, 8);
                });

            AddAbility("Flame breath", 8f,
                dir =>
                {
                    Lunge(dir);
                    for (int i = 1; i <= 4; i++)
                    {
                        // Draws four rings at 1 to 4 SizeScale steps along dir, sized 0.75, 1.0,
                        // 1.25 and 1.5. They are drawn before any damage is checked.
                        StandNet.SendRing(Pos + dir * i * SizeScale, new Color(1f, 0.5f, 0.1f, 0.8f),
                            0.3f, 0.5f + i * 0.25f, 0.4f, true);
                    }
                    foreach (Player enemy in new List<Player>(Enemies()))
                    {
                        // Damage is decided by InArc(dir, enemy, 4.5, 35), independently of where
                        // the rings were drawn. Each enemy inside the arc takes 10 damage and a
                        // burn of 10 times DamageStat.
                        if (InArc(dir, enemy, 4.5f, 35f))
                        {
                            Hit(enemy, dir, 10f);
                            Burn.Apply(player, enemy, 10f * DamageStat, 3f);
                        }
                    }
                });
        }
    }
}
