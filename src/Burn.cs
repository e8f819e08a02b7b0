/*
 * Damage over time and a lingering area poison. Burn.Apply sends the burn visual through StandNet
 * and runs a coroutine on the plugin instance that deals damage in quarter-second steps.
 * BurnVisual is a per-player component that spawns small flame or poison glows until its end time.
 * VirusCloud is a standalone object that puffs rings on every instance. It applies damage only
 * where the owner's view is mine.
 */
using System.Collections;
using UnityEngine;

namespace BizarreJoJoStands
{
    // Burn stacking damage over time
    public static class Burn
    {
        public static void Apply(Player attacker, Player target, float damagePerSecond, float seconds,
            bool poison = false)
        {
            // With no plugin instance there is nothing to host the coroutine, so the call does
            // nothing at all, not even the visual.
            if (Plugin.Instance == null || target == null) return;
            StandNet.SendBurnFx(target, seconds, poison);
            // Each call starts an independent coroutine, so two 10 dps burns on one target run
            // side by side for 20 damage per second.
            Plugin.Instance.StartCoroutine(Routine(attacker, target, damagePerSecond, seconds));
        }

        private static IEnumerator Routine(Player attacker, Player target, float dps, float seconds)
        {
            float t = 0f;
            while (t < seconds)
            {
                // The wait comes first, so the first hit lands 0.25 s after Apply. With seconds =
                // 1 the loop deals four hits of dps × 0.25. With seconds = 0.3 it still runs twice
                // (t = 0, then 0.25), for dps × 0.5 in total.
                yield return new WaitForSeconds(0.25f);
                // The loop stops early once the target is destroyed or dead, so a burn never
                // outlives its victim.
                if (target == null || target.data.dead) yield break;
                target.data.healthHandler.CallTakeDamage(Vector2.up * dps * 0.25f, target.transform.position, null, attacker, true);
                t += 0.25f;
            }
        }
    }

    public class BurnVisual : MonoBehaviour
    {
        private Player player;
        private float until, nextFlame;
        private bool poison;

        public static void Apply(Player target, float seconds, bool poison)
        {
            BurnVisual b = target.GetComponent<BurnVisual>();
            if (b == null) b = target.gameObject.AddComponent<BurnVisual>();
            b.player = target;
            b.poison = poison;
            // Max keeps the later end time, so a shorter reapplication never cuts a running visual
            // short. The poison flag, however, takes the latest value.
            b.until = Mathf.Max(b.until, Time.time + seconds);
        }

        private void Update()
        {
            // Only this component is destroyed, not the player object it sits on.
            if (player == null || player.data.dead || Time.time >= until) { Destroy(this); return; }
            if (Time.time < nextFlame) return;
            // One glow every 0.07 s gives roughly fourteen small effects per second while burning.
            nextFlame = Time.time + 0.07f;
            Vector3 at = player.transform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.4f, 0.4f), 0f);
            Color c = poison
                ? new Color(Random.Range(0.4f, 0.7f), 0.85f, 0.2f, 0.8f)
                : new Color(1f, Random.Range(0.3f, 0.6f), 0.05f, 0.85f);
            // A filled glow that shrinks from radius 0.25 to 0.05 over 0.35 s, scattered around
            // the body.
            RingFx.Spawn(at, c, 0.25f, 0.05f, 0.35f, true);
        }
    }

    // Lingering poison cloud.
    public class VirusCloud : MonoBehaviour
    {
        private Player owner;
        private float radius, dps, until, nextPuff, nextTick;
        private const float Tick = 0.25f;

        public static void Spawn(Player owner, Vector2 pos, float radius, float dps, float seconds)
        {
            GameObject go = new GameObject("VirusCloud");
            go.transform.position = pos;
            VirusCloud c = go.AddComponent<VirusCloud>();
            c.owner = owner;
            c.radius = radius;
            c.dps = dps;
            c.until = Time.time + seconds;
            // The first damage tick comes 0.25 s after the cloud appears, not on the spawn frame.
            c.nextTick = Time.time + Tick;
            RingFx.Spawn(pos, new Color(0.6f, 0.3f, 0.8f, 0.9f), 0.3f, radius, 0.3f);
        }

        private void Update()
        {
            if (owner == null || Time.time >= until) { Destroy(gameObject); return; }

            if (Time.time >= nextPuff)
            {
                nextPuff = Time.time + 0.05f;
                Vector2 off = Random.insideUnitCircle * radius * 0.85f;
                Color c = Random.value < 0.5f ? new Color(0.55f, 0.25f, 0.75f, 0.45f) : new Color(0.5f, 0.8f, 0.2f, 0.4f);
                RingFx.Spawn((Vector2)transform.position + off, c, 0.6f, 1.1f, 0.6f, true);
            }

            // Puffs are drawn on every instance, but damage calls are made only where the owner's
            // photon view is mine.
            if (Time.time < nextTick || !owner.data.view.IsMine) return;
            // Adding Tick to the previous tick time keeps damage on a fixed 0.25 s grid instead of
            // drifting with frame timing.
            nextTick += Tick;
            foreach (Player target in PlayerManager.instance.players)
            {
                // Only the owner and dead players are skipped, so teammates inside the cloud are
                // damaged too.
                if (target == owner || target.data.dead) continue;
                // The reach adds 40% of the target's x scale. With radius 3 and a scale of 1.5,
                // anyone within 3.6 units is hit.
                if (Vector2.Distance(target.transform.position, transform.position) > radius + target.transform.localScale.x * 0.4f) continue;
                target.data.healthHandler.CallTakeDamage(Vector2.up * dps * Tick, target.transform.position, null, owner, true);
            }
        }
    }
}
