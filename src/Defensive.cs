/*
 * Two timed buffs held as components on the player. ReturnToZero marks a window that IsActive
 * reports. While it is active, Reflect shows a throttled label and, on the victim's owning
 * instance, sends half the damage back to the attacker. SpeedBoost multiplies movement speed once
 * when it is added and divides it back out in OnDestroy, after Update removes it at expiry. Both
 * spawn pulsing rings while active.
 */
using Photon.Pun;
using UnityEngine;

namespace BizarreJoJoStands
{
    // RETURN TO ZERO: while active, incoming damage is blocked and half of it bounces back.
    public class ReturnToZero : MonoBehaviour
    {
        private Player player;
        private float until, nextPulse, nextShout;
        public const string DefaultLabel = "RETURN TO ZERO";
        private string label = DefaultLabel;

        public static bool IsActive(Player p)
        {
            ReturnToZero r = p != null ? p.GetComponent<ReturnToZero>() : null;
            // The time check, not the component's presence, decides activity, because an expired
            // component survives until its next Update destroys it.
            return r != null && Time.time < r.until;
        }

        public static void Apply(Player target, float seconds, string label = DefaultLabel)
        {
            ReturnToZero r = target.GetComponent<ReturnToZero>();
            if (r == null) r = target.gameObject.AddComponent<ReturnToZero>();
            r.player = target;
            // Reapplying sets the end time to now plus seconds, which can shorten a longer window
            // that is still running.
            r.until = Time.time + seconds;
            r.label = string.IsNullOrEmpty(label) ? DefaultLabel : label;
            RingFx.Spawn(target.transform.position, new Color(1f, 0.9f, 0.4f, 0.9f), 0.5f, 6f, 0.5f);
            Sfx.Play("hum", 0.8f, 1.3f);
        }

        // Called from the damage prefix for the protected player. Runs on every instance,
        // so only the victim's owner returns the damage.
        public static void Reflect(Player victim, Vector2 damage, Player attacker)
        {
            ReturnToZero r = victim.GetComponent<ReturnToZero>();
            if (r != null && Time.time >= r.nextShout)
            {
                // The label shows at most once every 0.6 s, so a burst of hits produces one shout
                // rather than a stack of text.
                r.nextShout = Time.time + 0.6f;
                PopText.Spawn(r.label,
                    victim.transform.position + Vector3.up * 2f,
                    new Color(1f, 0.9f, 0.45f), 5f, 0.8f, Vector3.up);
            }
            // No damage is returned for a null, self or dead attacker. On instances that don't own
            // the victim, only the label appears.
            if (!victim.data.view.IsMine || attacker == null || attacker == victim || attacker.data.dead) return;
            // Half the blocked damage vector is dealt to the attacker, with no damaging player
            // given.
            attacker.data.healthHandler.CallTakeDamage(
                damage * 0.5f, attacker.transform.position, null, null, true);
        }

        private void Update()
        {
            if (player == null || player.data.dead || Time.time >= until) { Destroy(this); return; }
            if (Time.time >= nextPulse)
            {
                nextPulse = Time.time + 0.15f;
                RingFx.Spawn(player.transform.position, new Color(1f, 0.85f, 0.35f, 0.4f), 1.2f, 1.5f, 0.3f, follow: player.transform);
            }
        }
    }

    // Movement-speed boost, reverted when it ends.
    public class SpeedBoost : MonoBehaviour
    {
        private Player player;
        private float multiplier = 1f;
        private float until, nextImage;

        public static void Apply(Player target, float multiplier, float seconds)
        {
            SpeedBoost b = target.GetComponent<SpeedBoost>();
            // Only the first application touches speed. A later call only extends the timer and
            // keeps the original multiplier, so applying 1.5 then 2 leaves speed at 1.5×.
            if (b == null)
            {
                b = target.gameObject.AddComponent<SpeedBoost>();
                b.player = target;
                b.multiplier = multiplier;
                target.data.stats.movementSpeed *= multiplier;
            }
            b.until = Time.time + seconds;
        }

        private void Update()
        {
            if (player == null || player.data.dead || Time.time >= until) { Destroy(this); return; }
            if (Time.time >= nextImage)
            {
                nextImage = Time.time + 0.06f;
                RingFx.Spawn(player.transform.position, new Color(0.85f, 0.9f, 1f, 0.35f), 0.7f, 0.6f, 0.25f, true);
            }
        }

        private void OnDestroy()
        {
            // Dividing by the same stored multiplier undoes the earlier multiplication. This is
            // skipped if the player or its stats are already gone.
            if (player != null && player.data != null && player.data.stats != null)
                player.data.stats.movementSpeed /= multiplier;
        }
    }
}
