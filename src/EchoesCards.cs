/*
 * Defines three growth stages of one stand, each as a card paired with a stand. The card sets one
 * stat and lists four slots. The stand supplies the look, the block move and three abilities. The
 * stages reuse moves: Act 3's BOING copies Act 2's, and its Sound blast copies Act 1's Sound wall
 * apart from the ring colour, so a change to one copy does not reach the other. Each target-based
 * ability passes EnemyWithin the same radius it gives NearestEnemy or EnemiesWithin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
	//Card for Echoes Act 3: heavy, pinning, crowd control.
	public class EchoesCard : StandCard<EchoesStand>
	{
		protected override string Title { get { return CardTitle; } }
		protected override string ArtKey { get { return "echoes"; } }
		public const string CardTitle = "Echoes Act 3";
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			// Sets the block cooldown multiplier to 0.85. The "-15%" shown in GetStats is written
			// by hand, so it must be edited along with BlockCooldown.
			block.cdMultiplier = BlockCooldown;
		}
		protected override string GetDescription()
		{
			return "Koichi's Stand, fully grown (Requiem Arrow from Act 2). Things made heavy.";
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
				CardArt.Stat(true, "Block cooldown", "-15%"),
				Slot("Block", "Heavy punch (pins)"),
				Slot("Q", "3 FREEZE (area)"),
				Slot("E", "Act 2: BOING"),
				Slot("R", "Act 1: sound blast")
			};
		}
		/// <summary>
		/// Stored as a multiplier: 0.85 keeps 85% of the block cooldown.
		/// </summary>
		private const float BlockCooldown = 0.85f;
	}

	public class EchoesStand : Stand
	{
		public override string CardTitle { get { return "Echoes Act 3"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "S-H-I-T"; } }
		protected override float BodyScale { get { return 0.85f; } }

		private static readonly StandLook look = new StandLook
		{
			Key = "echoes",
			Head = HeadStyle.Helmet,
			Body = new Color(0.4f, 0.75f, 0.55f),
			Glow = new Color(0.75f, 1f, 0.8f),
			Accent = new Color(0.95f, 0.85f, 0.4f),
			Detail = new Color(0.95f, 0.5f, 0.6f),
			Eye = new Color(0.95f, 0.95f, 0.5f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			// Punch yields the players it struck, and each is held for 1.2 seconds, shorter than
			// the 2.5 of the area version.
			foreach (Player target in Punch(dir, 18f, 2.6f, 60f, 0f))
			{
				Freeze(target, 1.2f);
			}
		}

		protected override void DefineAbilities()
		{
			AddAbility("3 Freeze", 16f, delegate (Vector2 dir)
			{
				Ring(Pos, 6f, 0.5f, 0.5f, false);
				Shout("3 FREEZE!");
				// Freezes every enemy within 6, the same radius passed to EnemyWithin below.
				foreach (Player target in EnemiesWithin(6f))
				{
					Freeze(target, 2.5f);
				}
			}, EnemyWithin(6f));
			AddAbility("BOING", 8f, delegate (Vector2 dir)
			{
				Player target = NearestEnemy(10f);
				// Direction from caster to target, normalised. A target at (3,4) from the caster
				// gives (0.6,0.8) and a push of (21,38). If the two positions coincide, Unity's
				// normalized returns zero and only the upward 10 remains.
				Vector2 away = ((Vector2)target.transform.position - Pos).normalized;
				StandNet.SendShout((Vector2)target.transform.position + Vector2.up * 2f, "BOING!", new Color(1f, 0.6f, 0.7f), 8f);
				Hit(target, away, 12f);
				StandNet.SendPush(target, away * 35f + Vector2.up * 10f, 0.25f);
			}, EnemyWithin(10f));
			AddAbility("Sound blast", 9f, delegate (Vector2 dir)
			{
				Lunge(dir);
				for (int i = 1; i <= 3; i++)
				{
					// Three rings are stepped along dir at 1.4, 2.8 and 4.2 units, with the fourth
					// argument growing 1.0, 1.4, 1.8.
					StandNet.SendRing(Pos + dir * (i * 1.4f), new Color(0.75f, 1f, 0.8f, 0.8f), 0.4f, 0.6f + i * 0.4f, 0.35f, false);
				}
				Shout("DOOOM");
				// Copies Enemies() into a new list so the loop walks a snapshot, unaffected if the
				// source changes while Hit and the sends run.
				foreach (Player enemy in new List<Player>(Enemies()))
				{
					if (InArc(dir, enemy, 5f, 45f))
					{
						Hit(enemy, dir, 8f);
						StandNet.SendPush(enemy, dir * 20f + Vector2.up * 4f, 0.2f);
						StandNet.SendSlow(enemy, 0.6f);
					}
				}
			}, null);
		}

		/// <summary>
		/// Pins a target by pushing it down with force 30 for the given seconds and sending a slow
		/// of 1. The block punch and 3 Freeze differ only in how many seconds they pass.
		/// </summary>
		private static void Freeze(Player target, float seconds)
		{
			StandNet.SendPush(target, Vector2.down * 30f, seconds);
			StandNet.SendSlow(target, 1f);
		}
	}

	public class EchoesAct1Card : StandCard<EchoesAct1Stand>
	{
		protected override string Title { get { return CardTitle; } }
		public const string CardTitle = "Echoes Act 1";
		private const float SpeedBonus = 1.1f;
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			// Assigns 1.1 to movement speed. The card's stat line is built by Pct from the same
			// constant, so it follows any change.
			statModifiers.movementSpeed = SpeedBonus;
		}
		protected override string GetDescription()
		{
			return "Koichi's Stand, newly hatched. Writes sounds onto things. A Requiem Arrow grows it into Act 2.";
		}
		protected override CardInfo.Rarity GetRarity()
		{
			return CardInfo.Rarity.Uncommon;
		}
		protected override CardThemeColor.CardThemeColorType GetTheme()
		{
			return CardThemeColor.CardThemeColorType.PoisonGreen;
		}
		protected override CardInfoStat[] GetStats()
		{
			return new CardInfoStat[]
			{
				CardArt.Stat(true, "Movement speed", Pct(SpeedBonus)),
				Slot("Block", "Tail whip"),
				Slot("Q", "Stuck sound (slow)"),
				Slot("E", "Tail dash"),
				Slot("R", "Sound wall")
			};
		}
	}

	public class EchoesAct1Stand : Stand
	{
		public override string CardTitle { get { return "Echoes Act 1"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "DOOM"; } }
		protected override float BodyScale { get { return 0.7f; } }

		private static readonly StandLook look = new StandLook
		{
			Key = "echoes_act1",
			Head = HeadStyle.Plain,
			Body = new Color(0.75f, 0.92f, 0.78f),
			Glow = new Color(0.8f, 1f, 0.85f),
			Accent = new Color(0.4f, 0.7f, 0.5f),
			Detail = new Color(0.95f, 0.85f, 0.45f),
			Eye = new Color(0.3f, 0.75f, 0.45f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			Punch(dir, 12f, 3.4f, 70f, 16f);
		}

		protected override void DefineAbilities()
		{
			AddAbility("Stuck sound", 9f, delegate (Vector2 dir)
			{
				// The target is used without a null check, so this body only works when an enemy
				// lies within 10, the radius also passed to EnemyWithin below.
				Player target = NearestEnemy(10f);
				StandNet.SendShout((Vector2)target.transform.position + Vector2.up * 2f, "BOOM BOOM BOOM", new Color(0.8f, 1f, 0.85f), 6f);
				// Hits straight up rather than along dir, then stacks a 0.7 slow with a 0.5 stun.
				Hit(target, Vector2.up, 8f);
				StandNet.SendSlow(target, 0.7f);
				StandNet.SendStun(target, 0.5f);
			}, EnemyWithin(10f));
			AddAbility("Tail dash", 5f, delegate (Vector2 dir)
			{
				Lunge(dir);
				// Pushes the caster itself, not an enemy: dir (1,0) gives a push of (32,6) for
				// 0.25.
				StandNet.SendPush(player, dir * 32f + Vector2.up * 6f, 0.25f);
			}, null);
			AddAbility("Sound wall", 9f, delegate (Vector2 dir)
			{
				Lunge(dir);
				for (int i = 1; i <= 3; i++)
				{
					StandNet.SendRing(Pos + dir * (i * 1.4f), new Color(0.8f, 1f, 0.85f, 0.8f), 0.4f, 0.6f + i * 0.4f, 0.35f, false);
				}
				Shout("DOOOM");
				foreach (Player enemy in new List<Player>(Enemies()))
				{
					if (InArc(dir, enemy, 5f, 45f))
					{
						Hit(enemy, dir, 8f);
						StandNet.SendPush(enemy, dir * 20f + Vector2.up * 4f, 0.2f);
						StandNet.SendSlow(enemy, 0.6f);
					}
				}
			}, null);
		}
	}

	public class EchoesAct2Card : StandCard<EchoesAct2Stand>
	{
		protected override string Title { get { return CardTitle; } }
		public const string CardTitle = "Echoes Act 2";
		private const float BlockCooldown = 0.9f;
		protected override void Stats(CardInfo cardInfo, Gun gun, CharacterStatModifiers statModifiers, Block block)
		{
			// 0.9 matches the hand-written "-10%" in GetStats, so keep the two in step.
			block.cdMultiplier = BlockCooldown;
		}
		protected override string GetDescription()
		{
			return "Koichi's Stand, grown (Requiem Arrow from Act 1). Its words come true. Another arrow grows it into Act 3.";
		}
		protected override CardInfo.Rarity GetRarity()
		{
			return CardInfo.Rarity.Uncommon;
		}
		protected override CardThemeColor.CardThemeColorType GetTheme()
		{
			return CardThemeColor.CardThemeColorType.PoisonGreen;
		}
		protected override CardInfoStat[] GetStats()
		{
			return new CardInfoStat[]
			{
				CardArt.Stat(true, "Block cooldown", "-10%"),
				Slot("Block", "Tail slap"),
				Slot("Q", "BOING (knock away)"),
				Slot("E", "SIZZLE (burn)"),
				Slot("R", "BOING trap")
			};
		}
	}

	public class EchoesAct2Stand : Stand
	{
		public override string CardTitle { get { return "Echoes Act 2"; } }
		public override StandLook Look { get { return look; } }
		public override string Cry { get { return "DOSHUUU"; } }
		protected override float BodyScale { get { return 0.85f; } }

		private static readonly StandLook look = new StandLook
		{
			Key = "echoes_act2",
			Head = HeadStyle.Plain,
			Body = new Color(0.55f, 0.85f, 0.65f),
			Glow = new Color(0.75f, 1f, 0.8f),
			Accent = new Color(0.95f, 0.85f, 0.4f),
			Detail = new Color(0.95f, 0.5f, 0.6f),
			Eye = new Color(0.95f, 0.95f, 0.5f)
		};

		protected override void OnBlockMove(Vector2 dir)
		{
			Punch(dir, 16f, 3.2f, 60f, 18f);
		}

		protected override void DefineAbilities()
		{
			AddAbility("BOING", 8f, delegate (Vector2 dir)
			{
				Player target = NearestEnemy(10f);
				Vector2 away = ((Vector2)target.transform.position - Pos).normalized;
				StandNet.SendShout((Vector2)target.transform.position + Vector2.up * 2f, "BOING!", new Color(1f, 0.6f, 0.7f), 8f);
				Hit(target, away, 12f);
				StandNet.SendPush(target, away * 35f + Vector2.up * 10f, 0.25f);
			}, EnemyWithin(10f));
			AddAbility("SIZZLE", 10f, delegate (Vector2 dir)
			{
				Player target = NearestEnemy(10f);
				StandNet.SendShout((Vector2)target.transform.position + Vector2.up * 2f, "SIZZLE", new Color(1f, 0.55f, 0.2f), 8f);
				// Burn strength scales with DamageStat: 8 base times a DamageStat of 1.5 gives 12.
				Burn.Apply(player, target, 8f * DamageStat, 3f, false);
			}, EnemyWithin(10f));
			AddAbility("BOING trap", 8f, delegate (Vector2 dir)
			{
				Lunge(Vector2.down);
				// Lunges downward and places the trap half a unit below the caster, sized 1.6
				// times SizeScale, so a SizeScale of 1 gives 1.6.
				SoundTrap.Send(player, Pos + Vector2.down * 0.5f, 1.6f * SizeScale, 10f, "BOING");
			}, null);
		}
	}
}
