/*
 * Defines a card that trims block cooldown and a stand built on stuns. The block punch stuns each
 * target hit, two abilities write on the nearest enemy within WriteRange, and a third fires a page
 * volley. WriteRange is shared by NearestEnemy and the EnemyWithin argument, so both use one
 * radius.
 */
using System;
using UnityEngine;

namespace BizarreJoJoStands
{
	//Card for Heaven's Door: mind control through writing.
	public class HeavensDoorCard : StandCard<HeavensDoorStand>
	{
		protected override string Title { get { return CardTitle; } }
		public const string CardTitle = "Heaven's Door";
		/// <summary>
		/// 0.9 must match the hand-written "-10%" in GetStats.
		/// </summary>
		private const float BlockCooldown = 0.9f;
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			block.cdMultiplier = BlockCooldown;
		}
		protected override string GetDescription()
		{
			return "Rohan's Stand. Opens people like books and writes in them.";
		}
		protected override CardInfo.Rarity GetRarity()
		{
			return CardInfo.Rarity.Uncommon;
		}
		protected override CardThemeColor.CardThemeColorType GetTheme()
		{
			return CardThemeColor.CardThemeColorType.TechWhite;
		}
		protected override CardInfoStat[] GetStats()
		{
			return new CardInfoStat[]
			{
				CardArt.Stat(true, "Block cooldown", "-10%"),
				Slot("Block", "Book touch (stun)"),
				Slot("Q", "\"Fly backwards\""),
				Slot("E", "\"Cannot move\""),
				Slot("R", "Page storm")
			};
		}
	}

	public class HeavensDoorStand : Stand
	{
		public override string CardTitle { get { return "Heaven's Door"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "HEAVEN'S DOOR"; } }
		protected override float BodyScale { get { return 0.7f; } }

		private static readonly StandLook look = new StandLook
		{
			Key = "heavens_door",
			Head = HeadStyle.Helmet,
			Body = new Color(0.95f, 0.9f, 0.8f),
			Glow = new Color(1f, 0.95f, 0.85f),
			Accent = new Color(0.3f, 0.6f, 0.4f),
			Detail = new Color(0.85f, 0.7f, 0.35f),
			Eye = new Color(0.2f, 0.2f, 0.25f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			foreach (Player target in Punch(dir, 12f, 2.6f, 60f, 0f))
			{
				// Every player Punch returns is stunned for 1.3, the longest stun on this stand
				// after Cannot move's 1.6.
				StandNet.SendStun(target, 1.3f);
				for (int i = 0; i < 4; i++)
				{
					// UnityEngine.Random is spelled out because using System also brings
					// System.Random into scope. Four rings land at random points within 0.6 of the
					// target.
					StandNet.SendRing((Vector2)target.transform.position + UnityEngine.Random.insideUnitCircle * 0.6f, new Color(1f, 0.97f, 0.88f, 0.9f), 0.25f, 0.5f, 0.6f, true);
				}
			}
		}

		public const float WriteRange = 10f;

		protected override void DefineAbilities()
		{
			AddAbility("Fly backwards", 12f, delegate (Vector2 dir)
			{
				Player target = NearestEnemy(WriteRange);
				Vector2 away = ((Vector2)target.transform.position - Pos).normalized;
				// The km/h in the text is display only; the actual knockback is the push below.
				Shout("\"FLY BACKWARDS AT 70 KM/H\"", (Vector2)target.transform.position + Vector2.up * 2f);
				StandNet.SendStun(target, 0.6f);
				// The stun and push go out together: away (0,1) gives (0,55) upward for 0.35.
				StandNet.SendPush(target, away * 45f + Vector2.up * 10f, 0.35f);
			}, EnemyWithin(WriteRange));
			AddAbility("Cannot move", 16f, delegate (Vector2 dir)
			{
				Player target = NearestEnemy(WriteRange);
				Shout("\"CANNOT MOVE\"", (Vector2)target.transform.position + Vector2.up * 2f);
				StandNet.SendStun(target, 1.6f);
			}, EnemyWithin(WriteRange));
			AddAbility("Page storm", 8f, delegate (Vector2 dir)
			{
				Lunge(dir);
				Volley(ProjectileKind.Page, dir, 40f, 8);
			}, null);
		}
	}
}
