/*
 * Pairs a health card with a Stand whose moves silence, stun and poison. The block punch stuns
 * every player it hits. Steal Stand disc silences the nearest enemy within 8 units, and stuns them
 * as well only when StandRegistry finds no Stand on them. The other two abilities spawn a virus
 * cloud or throw a single disc projectile.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    // Whitesnake — Pucci's Stand. Takes a disc out of people, silencing their Stand.
    // Evolves into C-Moon with a Requiem Arrow.
    public class WhitesnakeCard : StandCard<WhitesnakeStand>
    {
        public const string CardTitle = "Whitesnake";
        const float HealthBonus = 1.15f;

        protected override string Title => CardTitle;
        protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
        {
            statModifiers.health = HealthBonus;
        }
        protected override string GetDescription() => "Pucci's Stand. Takes Stands and memories out as discs. A Requiem Arrow evolves it into C-Moon.";
        protected override CardInfo.Rarity GetRarity() => CardInfo.Rarity.Rare;
        protected override CardThemeColor.CardThemeColorType GetTheme() => CardThemeColor.CardThemeColorType.TechWhite;
        protected override CardInfoStat[] GetStats() => new[]
        {
            CardArt.Stat(true, "Health", Pct(HealthBonus)),
            Slot("Block", "Melting punch"),
            Slot("Q", "Steal Stand disc"),
            Slot("E", "Melting illusion"),
            Slot("R", "Disc throw"),
        };
    }

    public class WhitesnakeStand : Stand
    {
        public const float StealTime = 5f;

        static readonly StandLook look = new StandLook
        {
            Key = "whitesnake", Head = HeadStyle.Plain, Body = new Color(0.92f, 0.92f, 0.94f),
            Glow = new Color(0.85f, 0.9f, 1f), Accent = new Color(0.15f, 0.15f, 0.2f),
            Detail = new Color(0.55f, 0.35f, 0.75f), Eye = new Color(0.4f, 0.3f, 0.5f),
        };

        public override string CardTitle => "Whitesnake";
        public override StandLook Look => look;
        public override string Cry => "WHITESNAKE";

        protected override void OnBlockMove(Vector2 dir)
        {
            // Each player the punch returns is stunned with the 0.6 value after Punch has returned
            // it.
            foreach (Player h in Punch(dir, 18f, 2.8f, 60f, 8f)) StandNet.SendStun(h, 0.6f);
        }

        protected override void DefineAbilities()
        {
            AddAbility("Steal Stand disc", 18f,
                delegate (Vector2 dir)
                {
                    // Depends on the EnemyWithin(8f) condition registered with this ability, which
                    // matches this search range.
                    Player target = NearestEnemy(8f);
                    Line(Pos, target.transform.position, 0.6f);
                    // The disc drags their Stand out: they're silenced, and someone without a Stand is stunned too.
                    StandNet.SendSilence(target, 5f);
                    if (!StandRegistry.HasAnyStand(target)) StandNet.SendStun(target, 0.8f);
                },
                EnemyWithin(8f));

            AddAbility("Melting illusion", 14f,
                delegate (Vector2 dir)
                {
                    // Computed before Lunge, so the cloud forms 4 × SizeScale ahead of the
                    // starting spot. Its radius and damage factor are slightly smaller than those
                    // of PurpleHazeStand's Virus cloud (2.8 vs 3, 10 vs 12).
                    Vector2 spawn = Pos + dir * 4f * SizeScale;
                    Lunge(dir);
                    Shout("MELT", spawn + Vector2.up * 2f);
                    StandNet.SendVirusCloud(player, spawn, 2.8f * SizeScale, 10f * DamageStat, 4f);
                });

            AddAbility("Disc throw", 6f,
                delegate (Vector2 dir)
                {
                    Lunge(dir);
                    Volley(ProjectileKind.Disc, dir, 0f, 1);
                });
        }
    }
}
