/*
 * Defines a card that assigns health and block cooldown multipliers, and a stand of vine attacks:
 * a whip on block, a pull on the nearest enemy, a burning punch and a speed-boosted escape. Both
 * the whip and the punch ability burn each player Punch returns, with damage passed through
 * StandStats.Damage.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
	//Card for Hermit Purple: Hamon-charged vines.
	public class HermitPurpleCard : StandCard<HermitPurpleStand>
	{
		protected override string Title { get { return CardTitle; } }
		public const string CardTitle = "Hermit Purple";
		private const float HealthBonus = 1.1f;
		private const float BlockCooldown = 0.9f;
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			// Assigns 1.1 health and 0.9 block cooldown. The "-10%" label is hand-written and must
			// follow BlockCooldown.
			statModifiers.health = HealthBonus;
			block.cdMultiplier = BlockCooldown;
		}
		protected override string GetDescription()
		{
			return "Joseph's Stand. Thorny vines that carry the Hamon, and a well-timed escape.";
		}
		protected override CardInfo.Rarity GetRarity()
		{
			return CardInfo.Rarity.Uncommon;
		}
		protected override CardThemeColor.CardThemeColorType GetTheme()
		{
			return CardThemeColor.CardThemeColorType.EvilPurple;
		}
		protected override CardInfoStat[] GetStats()
		{
			return new CardInfoStat[]
			{
				CardArt.Stat(true, "Health", Pct(HealthBonus)),
				CardArt.Stat(true, "Block cooldown", "-10%"),
				Slot("Block", "Hamon vine whip"),
				Slot("Q", "Vine lash (pull)"),
				Slot("E", "Sunlight Yellow Overdrive"),
				Slot("R", "NIGERUNDAYO! (run)")
			};
		}
	}

	public class HermitPurpleStand : Stand
	{
		public override string CardTitle { get { return "Hermit Purple"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "HAMON"; } }
		protected override Color CryColor { get { return Hamon; } }
		protected override float BodyScale { get { return 0.85f; } }
		private const float WhipReach = 4.5f;
		private const float LashRange = 10f;

		/// <summary>
		/// Shared by CryColor and the look's Detail, so changing it recolours both.
		/// </summary>
		private static readonly Color Hamon = new Color(1f, 0.85f, 0.3f);

		private static readonly StandLook look = new StandLook
		{
			Key = "hermit_purple",
			Head = HeadStyle.Plain,
			Body = new Color(0.58f, 0.36f, 0.74f),
			Glow = new Color(0.85f, 0.68f, 1f),
			Accent = new Color(0.35f, 0.2f, 0.5f),
			Detail = Hamon,
			Eye = new Color(1f, 0.9f, 0.4f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			// The drawn vine (through Reach) and Punch both take WhipReach, so the visual and the
			// hit stay tied to one constant. The line uses the body colour.
			StandNet.SendLine(Pos, Pos + dir * Reach(WhipReach), 0, Look.Body, 0.3f, 0.35f);
			foreach (Player target in Punch(dir, 16f, WhipReach, 30f, 12f))
			{
				Burn.Apply(player, target, StandStats.Damage(player, 4f), 2f, false);
			}
		}

		protected override void DefineAbilities()
		{
			AddAbility("Vine lash", 9f, delegate (Vector2 dir)
			{
				Player target = NearestEnemy(LashRange);
				Vector2 away = ((Vector2)target.transform.position - Pos).normalized;
				StandNet.SendLine(Pos, target.transform.position, 0, Look.Body, 0.3f, 0.5f);
				// Hit and push use -away to pull the target toward the caster.
				Hit(target, -away, 10f);
				// With the target at (5,0), away is (1,0) and the push is (-30,6), back toward the
				// caster and slightly up.
				StandNet.SendPush(target, -away * 30f + Vector2.up * 6f, 0.25f);
			}, EnemyWithin(LashRange));
			AddAbility("Sunlight Yellow Overdrive", 10f, delegate (Vector2 dir)
			{
				Shout("SUNLIGHT YELLOW OVERDRIVE!");
				// Hits harder than the whip (32 against 16), and its burn starts from 6 instead of
				// 4.
				foreach (Player target in Punch(dir, 32f, 2.8f, 55f, 20f))
				{
					Burn.Apply(player, target, StandStats.Damage(player, 6f), 2.5f, false);
				}
			}, null);
			AddAbility("Nigerundayo", 14f, delegate (Vector2 dir)
			{
				Shout("NIGERUNDAYO!");
				// Only the caster is affected: a speed call with 1.6 and 3, then a self push of
				// dir times 24 plus 6 upward, so (1,0) gives (24,6).
				StandNet.SendSpeed(player, 1.6f, 3f);
				StandNet.SendPush(player, dir * 24f + Vector2.up * 6f, 0.25f);
			}, null);
		}
	}
}
