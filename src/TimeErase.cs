/*
 * Timed defensive states and the damage prefix that consults them. TimeErase and DamageResist are
 * components with end times that spawn following rings until they expire. StandDamagePatch runs
 * before HealthHandler.DoDamage and checks these states in order. An erased victim takes nothing.
 * A ReturnToZero victim reflects the damage and takes nothing. Otherwise the resist multiplier
 * either blocks the hit outright or scales it.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    // KING CRIMSON: while erased, incoming hits miss, and a time-frozen target is released.
    public class TimeErase : MonoBehaviour
    {
        private Player player;
        private float until, nextPulse;

        public static bool IsErased(Player p) =>
            p != null && p.GetComponent<TimeErase>() is TimeErase e && Time.time < e.until;

        public static void Apply(Player target, float seconds)
        {
            TimeErase e = target.GetComponent<TimeErase>();
            if (e == null)
            {
                e = target.gameObject.AddComponent<TimeErase>();
            }
            e.player = target;
            // Reapplying replaces the end time with now plus seconds.
            e.until = Time.time + seconds;

            Sfx.Play("hum", 0.8f, 0.7f);

            TimeFrozen f = target.GetComponent<TimeFrozen>();
            if (f != null)
            {
                // A frozen target is released and its stun cleared, with text marking the skip.
                f.Release();
                StandStun.Clear(target);
                PopText.Spawn("TIME SKIPS AHEAD", target.transform.position + Vector3.up * 3.2f,
                    new Color(1f, 0.35f, 0.4f), 6f, 1f, Vector3.up * 0.5f);
            }

            // This ring collapses inward from radius 8 to 0.5.
            RingFx.Spawn(target.transform.position, new Color(1f, 0.15f, 0.25f, 0.9f), 8f, 0.5f, 0.4f);
            PopText.Spawn("KING CRIMSON!", target.transform.position + Vector3.up * 2.5f,
                new Color(1f, 0.3f, 0.35f), 8f, 1.2f, Vector3.up * 0.5f);
        }

        private void Update()
        {
            if (player == null || player.data.dead || Time.time >= until) { Destroy(this); return; }
            if (Time.time >= nextPulse)
            {
                nextPulse = Time.time + 0.12f;
                RingFx.Spawn(player.transform.position, new Color(0.9f, 0.1f, 0.2f, 0.45f), 1.1f, 1.4f, 0.3f, follow: player.transform);
            }
        }
    }

    // Scales incoming damage while active; a near-zero multiplier blocks it entirely.
    public class DamageResist : MonoBehaviour
    {
        private Player player;
        private float multiplier = 1f;
        private float until, nextPulse;
        private Color color;

        public static float Multiplier(Player p) =>
            p != null && p.GetComponent<DamageResist>() is DamageResist r && Time.time < r.until ? r.multiplier : 1f;

        public static void Apply(Player target, float multiplier, float seconds, Color color)
        {
            DamageResist r = target.GetComponent<DamageResist>();
            if (r == null) r = target.gameObject.AddComponent<DamageResist>();
            r.player = target;
            // A new application replaces the multiplier rather than combining them, so 0.5
            // followed by 0.8 leaves 0.8.
            r.multiplier = multiplier;
            r.until = Time.time + seconds;
            r.color = color;
            RingFx.Spawn(target.transform.position, color, 0.5f, 2f, 0.35f);
            Sfx.Play("hum", 0.7f, 1f);
        }

        private void Update()
        {
            if (player == null || player.data.dead || Time.time >= until) { Destroy(this); return; }
            if (Time.time >= nextPulse)
            {
                nextPulse = Time.time + 0.2f;
                Color c = color;
                // Pulses use 40% of the given color's alpha.
                c.a *= 0.4f;
                RingFx.Spawn(player.transform.position, c, 1.1f, 1.3f, 0.3f, follow: player.transform);
            }
        }
    }

    [HarmonyLib.HarmonyPatch(typeof(HealthHandler), "DoDamage")]
    internal static class StandDamagePatch
    {
        private static bool Prefix(HealthHandler __instance, ref Vector2 damage, Player damagingPlayer)
        {
            // If no Player is found, the checks below see null and fall through: not erased, not
            // reflecting, multiplier 1.
            Player victim = __instance.GetComponentInParent<Player>();
            // Erase is checked first, so an erased player who also has ReturnToZero reflects
            // nothing.
            if (TimeErase.IsErased(victim)) return false;
            if (ReturnToZero.IsActive(victim))
            {
                ReturnToZero.Reflect(victim, damage, damagingPlayer);
                return false;
            }
            float f = DamageResist.Multiplier(victim);
            // A multiplier of 0.01 or less blocks the hit. Above that, damage is scaled through
            // the ref parameter, so 0.5 turns 40 damage into 20.
            if (f <= 0.01f) return false;
            damage *= f;
            return true;
        }
    }
}
