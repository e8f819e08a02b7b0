/*
 * Defines the Chariot Requiem card, which sets health and movement speed, and the stand it grants.
 * The stand's block move is an eight-hit rapier barrage. Its abilities rotate the positions of
 * nearby enemies, stun and slow enemies close by, and grant a timed resistance. Movement, stun,
 * slow and ring effects go through StandNet calls.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    public class ChariotRequiemCard : StandCard<ChariotRequiemStand>
    {
        public const string CardTitle = "Chariot Requiem";
        private const float HealthBonus = 1.2f;
        private const float SpeedBonus = 1.1f;

        protected override string Title => CardTitle;

        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
            statModifiers.movementSpeed = SpeedBonus;
        }

        protected override string GetDescription()
        {
            return "Silver Chariot, evolved by the Arrow. Everyone sleeps, and souls change bodies.";
        }

        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;

        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.EvilPurple;

        protected override CardInfoStat[] GetStats()
        {
            return new[]
            {
                CardArt.Stat(true, "Health", Pct(HealthBonus)),
                CardArt.Stat(true, "Movement speed", Pct(SpeedBonus)),
                Slot("Block", "Rapier flurry"),
                Slot("Q", "Soul shuffle"),
                Slot("E", "Sleep"),
                Slot("R", "Guardian of the Arrow")
            };
        }
    }

    /// <summary>Chariot Requiem: rapier flurries, a soul shuffle that moves everyone
    /// nearby into the next one's place, sleep, and the Guardian of the Arrow's
    /// damage resistance.</summary>
    public class ChariotRequiemStand : Stand
    {
        public override string CardTitle => "Chariot Requiem";
        public override StandLook Look => look;
        public override string Cry => "HORA";
        public override int BarrageHits => 8;
        public override float HitInterval => 0.07f;
        protected override Sprite StrikeSprite => StandSprites.Rapier();
        protected override float IdleAlpha => 0.7f;

        protected override void OnBlockMove(Vector2 dir)
        {
            Barrage(dir, 7f, 18f, 4.5f, 22f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Soul shuffle", 22f, dir =>
            {
                var targets = EnemiesWithin(14f);
                // With a single enemy in range the user joins the list, so the rotation below
                // becomes a plain swap between that enemy and the user.
                if (targets.Count < 2) targets.Add(player);
                // All positions are copied before any move is sent. Each target therefore lands
                // where its neighbour stood at the start, not where that neighbour has just been
                // moved.
                var spots = new System.Collections.Generic.List<Vector2>();
                foreach (var t in targets) spots.Add(t.transform.position);
                for (int i = 0; i < targets.Count; i++)
                {
                    // Each target takes the next one's spot and the last wraps to the first: with
                    // A, B and C, A goes to B's spot, B to C's and C to A's.
                    var to = spots[(i + 1) % spots.Count];
                    StandNet.SendRing(targets[i].transform.position, new Color(0.75f, 0.6f, 1f, 0.8f), 1.6f, 0.2f, 0.4f, false);
                    StandNet.SendMove(targets[i], to);
                    // The user, when added as a filler, is moved but not stunned.
                    if (targets[i] != player) StandNet.SendStun(targets[i], 0.8f);
                }
                StandNet.SendShout(Pos + Vector2.up * 2.6f, "CHARIOT REQUIEM", new Color(0.8f, 0.7f, 1f), 8f);
            }, EnemyWithin(14f));
            AddAbility("Sleep", 16f, dir =>
            {
                Ring(Pos, 0.5f, 7f, 0.7f, false);
                Shout("...zzz");
                // The 7-unit search matches the radius given to EnemyWithin for this ability and
                // to Ring above. Each enemy found gets a stun of 1.2 and a slow.
                foreach (var p in EnemiesWithin(7f))
                {
                    StandNet.SendStun(p, 1.2f);
                    StandNet.SendSlow(p, 1f);
                }
            }, EnemyWithin(7f));
            AddAbility("Guardian of the Arrow", 18f, dir =>
            {
                Shout("THE ARROW");
                Resist(0.25f, 3f);
            });
        }

        private static readonly StandLook look = new StandLook
        {
            Key = "chariot_requiem", Head = HeadStyle.Plume, Body = new Color(0.32f, 0.28f, 0.4f),
            Glow = new Color(0.75f, 0.6f, 1f), Accent = new Color(0.85f, 0.75f, 0.35f),
            Detail = new Color(0.9f, 0.25f, 0.3f), Eye = new Color(0.95f, 0.85f, 0.4f)
        };
    }
}
