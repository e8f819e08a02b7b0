/*
 * Defines a card that raises health and a stand whose block barrage finishes with a stun and a
 * slow. The stand has three abilities: an area heal, a root strike on the nearest enemy and damage
 * resistance. The card's health line comes from Pct on the same constant it assigns.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
	//Card for Gold Experience: life-giving.
	public class GoldExperienceCard : StandCard<GoldExperienceStand>
	{
		protected override string Title { get { return CardTitle; } }
		public const string CardTitle = "Gold Experience";
		private const float HealthBonus = 1.2f;
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			statModifiers.health = HealthBonus;
		}
		protected override string GetDescription()
		{
			return "Giorno's Stand. Gives life. A Requiem Arrow evolves it.";
		}
		protected override CardInfo.Rarity GetRarity()
		{
			return CardInfo.Rarity.Rare;
		}
		protected override CardThemeColor.CardThemeColorType GetTheme()
		{
			return CardThemeColor.CardThemeColorType.PoisonGreen;
		}
		protected override CardInfoStat[] GetStats()
		{
			return new CardInfoStat[]
			{
				CardArt.Stat(true, "Health", Pct(HealthBonus)),
				Slot("Block", "MUDA, life overload"),
				Slot("Q", "Life Giver (heal)"),
				Slot("E", "Tree roots"),
				Slot("R", "Frog shield")
			};
		}
	}

	public class GoldExperienceStand : Stand
	{
		public override string CardTitle { get { return "Gold Experience"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "MUDA"; } }
		public override int BarrageHits { get { return 8; } }

		private static readonly StandLook look = new StandLook
		{
			Key = "gold_experience",
			Head = HeadStyle.Curls,
			Body = new Color(1f, 0.83f, 0.35f),
			Glow = new Color(1f, 0.95f, 0.7f),
			Accent = new Color(0.95f, 0.65f, 0.2f),
			Detail = new Color(0.4f, 0.8f, 0.3f),
			Eye = new Color(0.3f, 0.85f, 0.4f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			// Each hit deals 6; the callback runs for each target hit.
			Barrage(dir, 6f, 18f, 3f, 60f, delegate (Player target, bool last)
			{
				// Earlier hits return here, so only the final hit on a target adds the 0.8 stun
				// and the 0.6 slow.
				if (!last)
				{
					return;
				}
				StandNet.SendStun(target, 0.8f);
				StandNet.SendSlow(target, 0.6f);
			});
		}

		protected override void DefineAbilities()
		{
			AddAbility("Life Giver", 15f, delegate (Vector2 dir)
			{
				Ring(Pos, 0.5f, 7f, 0.6f, false);
				Shout("GOLD EXPERIENCE!");
				HealAround(7f, 35f);
			}, null);
			AddAbility("Tree roots", 12f, delegate (Vector2 dir)
			{
				// Used without a null check; the EnemyWithin(10f) passed below uses the same
				// radius of 10.
				Player target = NearestEnemy(10f);
				// Draws the root from caster to target and marks the target with a green ring
				// before the upward hit and the 1.2 stun.
				Line(Pos, target.transform.position, 0.35f);
				StandNet.SendRing(target.transform.position, new Color(0.4f, 0.8f, 0.3f, 0.9f), 2f, 0.6f, 0.5f, false);
				Hit(target, Vector2.up, 10f);
				StandNet.SendStun(target, 1.2f);
			}, EnemyWithin(10f));
			AddAbility("Frog shield", 18f, delegate (Vector2 dir)
			{
				Shout("FROGS!");
				// Passes null instead of an EnemyWithin check, since the body touches no enemy and
				// only calls Resist(0.4, 3) on the caster.
				Resist(0.4f, 3f);
			}, null);
		}
	}
}
