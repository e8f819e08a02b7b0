/*
 * Makes Bites the Dust a Killer Queen variant. It keeps the inherited bomb, Detonate and Sheer
 * Heart Attack behaviour, and replaces only the look and the third ability.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class BitesTheDustStand : KillerQueenStand
    {
        private static readonly StandLook btdLook = new StandLook
        {
            Key = "bites_the_dust",
            Head = HeadStyle.Ears,
            Body = new Color(0.8f, 0.45f, 0.75f),
            Glow = new Color(1f, 0.75f, 0.9f),
            Accent = new Color(0.55f, 0.25f, 0.55f),
            Detail = new Color(1f, 0.85f, 0.4f),
            Eye = new Color(0.9f, 0.35f, 0.4f)
        };

        public override string CardTitle => "Killer Queen: Bites the Dust";
        public override StandLook Look => btdLook;

        protected override void AddThird()
        {
            // The ability has a 24-second cooldown. Each enemy from EnemiesWithin(7f) gets a ring,
            // 40 upward damage and an upward push of 22, and only after that does the user rewind,
            // so the blasts land where the enemies stand now.
            AddAbility("Bites the Dust", 24f,
                dir =>
                {
                    foreach (Player enemy in EnemiesWithin(7f))
                    {
                        StandNet.SendRing(enemy.transform.position, new Color(1f, 0.55f, 0.15f, 0.9f), 0.5f, 3f, 0.45f, true);
                        Hit(enemy, Vector2.up, 40f);
                        StandNet.SendPush(enemy, Vector2.up * 22f, 0.2f);
                    }
                    // Rewinds position and restores lost health from about RewindTime seconds ago.
                    Rewind(RewindTime);
                });
        }
    }
}
