/*
 * Defines the evolved card and stand. The card assigns health and damage bonuses and shows both
 * through Pct. The stand pairs a twelve-hit barrage with three abilities: a timed return-to-zero
 * sent for the caster, an area heal and a beetle volley. ZeroTime is public so the card's Q label
 * reads the same value the ability sends.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
	public class GoldExperienceRequiemCard : StandCard<GoldExperienceRequiemStand>
	{
		protected override string Title { get { return CardTitle; } }
		public const string CardTitle = "Gold Experience Requiem";
		private const float HealthBonus = 1.2f;
		private const float DamageBonus = 1.1f;
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			statModifiers.health = HealthBonus;
			// Sets gun damage to 1.1 next to the 1.2 health, the pair that GetStats lists first.
			gun.damage = DamageBonus;
		}
		protected override string GetDescription()
		{
			return "Gold Experience, evolved by the Requiem Arrow. You will never arrive at the truth.";
		}
		protected override CardInfo.Rarity GetRarity()
		{
			return CardInfo.Rarity.Rare;
		}
		protected override CardThemeColor.CardThemeColorType GetTheme()
		{
			return CardThemeColor.CardThemeColorType.FirepowerYellow;
		}
		protected override CardInfoStat[] GetStats()
		{
			return new CardInfoStat[]
			{
				CardArt.Stat(true, "Health", Pct(HealthBonus)),
				CardArt.Stat(true, "Damage", Pct(DamageBonus)),
				Slot("Block", "MUDA barrage"),
				Slot("Q", "Return to Zero " + GoldExperienceRequiemStand.ZeroTime.ToString("F0") + "s"),
				Slot("E", "Life overflow (heal)"),
				Slot("R", "Scarab swarm")
			};
		}
	}

	public class GoldExperienceRequiemStand : Stand
	{
		public override string CardTitle { get { return "Gold Experience Requiem"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "MUDA"; } }
		public override int BarrageHits { get { return 12; } }
		public override float HitInterval { get { return 0.05f; } }
		protected override float IdleAlpha { get { return 0.7f; } }

		private static readonly StandLook look = new StandLook
		{
			Key = "gold_experience_requiem",
			Head = HeadStyle.Curls,
			Body = new Color(1f, 0.88f, 0.45f),
			Glow = new Color(1f, 1f, 0.8f),
			Accent = new Color(0.95f, 0.95f, 0.85f),
			Detail = new Color(0.7f, 0.4f, 0.9f),
			Eye = new Color(0.9f, 0.4f, 0.9f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			Barrage(dir, 6f, 25f, 3.2f, 60f, delegate (Player target, bool last)
			{
				// Unlike the base stand's barrage, the finishing hit only stuns, for 0.5, with no
				// slow.
				if (last)
				{
					StandNet.SendStun(target, 0.5f);
				}
			});
		}

		public const float ZeroTime = 3f;

		protected override void DefineAbilities()
		{
			AddAbility("Return to Zero", 24f, delegate (Vector2 dir)
			{
				// Same call as the Love Train ability in D4CLoveTrainStand, with an equal duration
				// of 3 and only the shout text differing.
				StandNet.SendReturnToZero(player, ZeroTime, "RETURN TO ZERO");
			}, null);
			AddAbility("Life overflow", 16f, delegate (Vector2 dir)
			{
				Ring(Pos, 0.5f, 7f, 0.6f, false);
				Shout("GOLD EXPERIENCE REQUIEM");
				HealAround(7f, 30f);
			}, null);
			AddAbility("Scarab swarm", 9f, delegate (Vector2 dir)
			{
				Lunge(dir);
				Volley(ProjectileKind.Beetle, dir, 60f, 6);
			}, null);
		}
	}
}
