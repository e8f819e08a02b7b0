using System;
using HarmonyLib;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>Holds a momentum burst for a few frames. Single-frame velocity gets eaten by the player's
    /// own movement code; sustaining it lets charge moves actually reach somewhere.</summary>
    public class StandPush : MonoBehaviour
    {
        private Player player;
        private Vector2 push;
        private float until;

        /// <summary>
        /// Writes the private "velocity" field of PlayerVelocity by name. It breaks if the field is
        /// renamed.
        /// </summary>
        internal static readonly AccessTools.FieldRef<PlayerVelocity, Vector2> VelocityRef = AccessTools.FieldRefAccess<PlayerVelocity, Vector2>("velocity");

        public static void Apply(Player target, Vector2 velocity, float duration)
        {
            // Holds its momentum while the world is frozen, then releases it the instant time resumes.
            TimeFrozen frozen = target.GetComponent<TimeFrozen>();
            // While the target is frozen, pushes add up into one pending push instead of starting
            // now.
            if (frozen != null) { frozen.pendingPush += velocity; return; }

            // A target has at most one StandPush; a new push replaces both the velocity and the
            // end time of the old one.
            StandPush p = target.GetComponent<StandPush>();
            if (p == null) p = target.gameObject.AddComponent<StandPush>();
            p.player = target;
            p.push = velocity;
            // With a zero or negative duration, the component removes itself on the next physics
            // step without pushing.
            p.until = Time.time + duration;
        }

        private void FixedUpdate()
        {
            // The timer runs out on every client, so the component is removed everywhere, even
            // where it never pushes.
            if (player == null || Time.time >= until || player.data.dead)
            {
                Destroy(this);
                return;
            }
            // Only the owning client changes velocity; others see the result through sync.
            if (!player.data.view.IsMine) return;
            PlayerVelocity v = player.data.playerVel;
            // Closes half the gap each physics step, so from 0 toward 10 the velocity goes 5, 7.5,
            // 8.75. This is why a single-frame write is not enough.
            VelocityRef(v) = Vector2.Lerp(VelocityRef(v), push, 0.5f);
        }
    }
}
