/*
 * Hierophant Green is a ranged stand built on emerald volleys. The block move fires a forward
 * spread of 9, and DefineAbilities registers three abilities: a two-wave ring of emeralds, a stun
 * on the nearest enemy, and a three-burst barrage.
 */
using UnityEngine;
using UnboundLib;

namespace BizarreJoJoStands
{
    public class HierophantGreenStand : Stand
    {
        private static readonly StandLook look = new StandLook
        {
            Key = "hierophant_green",
            Head = HeadStyle.Helmet,
            Body = new Color(0.25f, 0.75f, 0.45f),
            Glow = new Color(0.6f, 1.0f, 0.75f),
            Accent = new Color(0.15f, 0.55f, 0.35f),
            Detail = new Color(0.55f, 0.95f, 0.6f),
            Eye = new Color(0.9f, 1.0f, 0.9f)
        };

        public override string CardTitle => "Hierophant Green";
        public override StandLook Look => look;

        protected override void OnBlockMove(Vector2 dir)
        {
            Lunge(dir);
            Shout("EMERALD SPLASH!");
            Volley(ProjectileKind.Emerald, dir, 40f, 9);
        }

        protected override void DefineAbilities()
        {
            AddAbility("20m Emerald Splash", 16f,
                dir =>
                {
                    Ring(Pos, 0.5f, 6f, 0.5f);
                    Shout("20 METER EMERALD SPLASH!");
                    float offset = 0f;
                    // The closure captures offset, so the first wave starts at angle 0 and the
                    // second at 7.5. That is half the 15-degree gap left by 24 shots over 360
                    // degrees, which puts each second-wave emerald between two from the first
                    // wave.
                    Repeat(2, 0.25f, () =>
                    {
                        StandNet.SendVolley(player, ProjectileKind.Emerald, Pos, offset, 360f, 24);
                        offset += 7.5f;
                    });
                });

            AddAbility("Tentacle bind", 12f,
                dir =>
                {
                    Player target = NearestEnemy(10f);
                    Line(Pos, target.transform.position, 0.35f);
                    StandNet.SendStun(target, 1.2f);
                }, EnemyWithin(10f));

            AddAbility("Emerald barrage", 9f,
                dir =>
                {
                    Lunge(dir);
                    // AimDir() is read again on each of the three repeats, 0.2 seconds apart, so
                    // later bursts follow the current aim rather than the original dir.
                    Repeat(3, 0.2f, () => Volley(ProjectileKind.Emerald, AimDir(), 15f, 5));
                });
        }
    }
}
