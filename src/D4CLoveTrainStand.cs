/*
 * Defines a stand with a ten-hit barrage on block and three abilities: swapping places with the
 * nearest enemy, a timed return-to-zero sent for the caster, and a volley of light spears. The
 * block barrage passes null where other stands pass a per-hit callback.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
	public class D4CLoveTrainStand : D4CStand
	{
		public override string CardTitle { get { return "D4C Love Train"; } }
		public override StandLook Look { get { return look; } }
		public override int BarrageHits { get { return 10; } }
		protected override float IdleAlpha { get { return 0.7f; } }
		protected override void OnBlockMove(Vector2 dir)
		{
			Barrage(dir, 8f, 26f, 3.2f, 60f, null);
		}
		public const float TrainTime = 3f;

		private static readonly StandLook look = new StandLook
		{
			Key = "d4c_love_train",
			Head = HeadStyle.Ears,
			Body = new Color(0.55f, 0.68f, 0.95f),
			Glow = new Color(1f, 0.97f, 0.8f),
			Accent = new Color(1f, 0.95f, 0.8f),
			Detail = new Color(0.95f, 0.35f, 0.5f),
			Eye = new Color(1f, 1f, 0.6f)
		};

		protected override void DefineAbilities()
		{
			AddAbility("Dimension swap", 10f, delegate (Vector2 dir)
			{
				// Relies on the EnemyWithin check below so NearestEnemy finds a target.
				Player target = NearestEnemy(SwapRange);
				// Both positions are read before either move is sent, so the swap is exact: a
				// caster at (0,0) and a target at (5,1) end at (5,1) and (0,0).
				Vector2 a = Pos;
				Vector2 b = target.transform.position;
				foreach (Vector2 spot in new[] { a, b })
				{
					StandNet.SendRing(spot, new Color(1f, 0.95f, 0.7f, 0.8f), 1.6f, 0.2f, 0.4f, false);
				}
				StandNet.SendMove(player, b);
				StandNet.SendMove(target, a);
			}, EnemyWithin(SwapRange));
			AddAbility("Love Train", 24f, delegate
			{
				Shout("LOVE TRAIN");
				StandNet.SendReturnToZero(player, TrainTime, "MISFORTUNE ELSEWHERE");
			}, null);
			AddAbility("Spears of light", 10f, delegate (Vector2 dir)
			{
				Ring(Pos, 0.3f, 4f, 0.4f, false);
				Volley(ProjectileKind.LightSpear, dir, 360f, 12);
			}, null);
		}
	}
}
