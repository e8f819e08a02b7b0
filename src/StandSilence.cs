/*
 * Two timed effects. StandSilence lives only on the local object: Apply extends a per-player
 * expiry, IsSilenced reads it, and the component removes itself when the time is up. SoundTrap is
 * networked: Send broadcasts a spawn RPC with an id, and every client builds the trap and
 * registers it under that id. Only the owner's client watches for enemies, then broadcasts a
 * trigger RPC. On the trigger, every client shows effects and destroys the trap, but only the
 * owner's client applies damage and push. OnDestroy clears the registry entry.
 */
using System.Collections.Generic;
using UnboundLib;
using UnityEngine;

namespace BizarreJoJoStands
{
    // A stolen stand disc. IsSilenced holds until the time runs out or the player dies,
    // with a small ring pulsing over the head meanwhile.
    public class StandSilence : MonoBehaviour
    {
        private Player player;
        private float until;
        private float nextPulse;

        public static bool IsSilenced(Player p)
        {
            var s = p != null ? p.GetComponent<StandSilence>() : null;
            // Silence is judged by the expiry time, not by whether the component exists, so a
            // component lingering past its time reads false.
            return s != null && Time.time < s.until;
        }

        public static void Apply(Player target, float seconds)
        {
            var s = target.GetComponent<StandSilence>();
            if (s == null) s = target.gameObject.AddComponent<StandSilence>();
            s.player = target;
            // Max means a shorter reapplication never cuts an active silence short. For example,
            // with 3 s left, applying 1 s keeps 3 s.
            s.until = Mathf.Max(s.until, Time.time + seconds);
            RingFx.Spawn(target.transform.position, new Color(0.95f, 0.95f, 1f, 0.9f), 2f, 0.3f, 0.4f, false);
            PopText.Spawn("STAND DISC STOLEN", target.transform.position + Vector3.up * 2.4f, new Color(0.9f, 0.92f, 1f), 6f, 1.2f, Vector3.up * 0.5f);
            Sfx.Play("whoosh", 0.8f, 1.4f);
        }

        private void Update()
        {
            // The component removes itself once the time runs out, the player dies or the player
            // is gone.
            if (player == null || player.data.dead || Time.time >= until) { Destroy(this); return; }
            if (Time.time >= nextPulse)
            {
                nextPulse = Time.time + 0.5f;
                RingFx.Spawn(player.transform.position + Vector3.up * 1.6f, new Color(0.9f, 0.9f, 1f, 0.5f), 0.2f, 0.45f, 0.4f, true);
            }
        }
    }

    // A laid sound word. The first enemy to step into it takes a hit and an upward shove;
    // the owner's client does the check and the damage.
    public class SoundTrap : MonoBehaviour
    {
        private static int counter;
        /// <summary>
        /// Maps network ids to traps on this client, so a trigger RPC can find the matching trap.
        /// </summary>
        private static readonly Dictionary<int, SoundTrap> traps = new Dictionary<int, SoundTrap>();
        private Player owner;
        private int id;
        private float until;
        private float radius;
        private string word;
        private TMPro.TextMeshPro label;
        private bool armed = true;

        public static void Send(Player owner, Vector2 at, float radius, float seconds, string word)
        {
            counter++;
            // The id is playerID*1000 + counter%1000. For player 2 with counter 1005, that gives
            // 2005. Ids repeat every 1000 sends from one owner, and a later trap with a repeated
            // id replaces the earlier one in traps.
            NetworkingManager.RPC(typeof(SoundTrap), nameof(RPCA_Spawn), owner.playerID, owner.playerID * 1000 + counter % 1000, at.x, at.y, radius, seconds, word);
        }

        [UnboundLib.Networking.UnboundRPC]
        public static void RPCA_Spawn(int ownerId, int id, float x, float y, float radius, float seconds, string word)
        {
            var owner = StandNet.FindPlayer(ownerId);
            // If this client cannot resolve the owner, no trap is created here.
            if (owner == null) return;
            var go = new GameObject("SoundTrap");
            go.transform.position = new Vector3(x, y, 0f);
            var t = go.AddComponent<SoundTrap>();
            t.owner = owner;
            t.id = id;
            t.radius = radius;
            t.word = word;
            t.until = Time.time + seconds;
            traps[id] = t;
            // Label setup is wrapped so that a failure only logs. The trap still works without a
            // label.
            try
            {
                t.label = go.AddComponent<TMPro.TextMeshPro>();
                t.label.text = word;
                t.label.fontSize = 5f;
                t.label.fontStyle = TMPro.FontStyles.Bold | TMPro.FontStyles.Italic;
                t.label.alignment = TMPro.TextAlignmentOptions.Center;
                t.label.enableWordWrapping = false;
                t.label.color = new Color(1f, 0.6f, 0.75f);
                t.label.outlineWidth = 0.25f;
                t.label.outlineColor = new Color32(40, 10, 30, 255);
                var mr = go.GetComponent<MeshRenderer>();
                if (mr != null) mr.sortingOrder = 44;
            }
            catch (System.Exception e) { Debug.Log("[JoJo] no trap label: " + e.Message); }
        }

        [UnboundLib.Networking.UnboundRPC]
        public static void RPCA_Trigger(int id, int targetId)
        {
            // A trap that has already expired or fired on this client is ignored.
            if (!traps.TryGetValue(id, out var t) || t == null) return;
            var target = StandNet.FindPlayer(targetId);
            var at = (Vector2)t.transform.position;
            RingFx.Spawn(at, new Color(1f, 0.6f, 0.75f, 0.9f), 0.4f, t.radius * 1.6f, 0.4f, false);
            PopText.Spawn(t.word + "!", at + Vector2.up * 1.5f, new Color(1f, 0.6f, 0.75f), 9f, 0.9f, Vector3.up);
            Sfx.Play("boom", 0.6f, 1.6f);
            // Effects play on every client, but damage and push run only on the owner's client.
            if (target != null && t.owner != null && t.owner.data.view.IsMine)
            {
                float dmg = StandStats.Damage(t.owner, 12f);
                target.data.healthHandler.CallTakeDamage(Vector2.up * dmg, target.transform.position, null, t.owner);
                StandNet.SendPush(target, Vector2.up * 40f, 0.3f);
            }
            // Destroying the trap also removes it from traps through OnDestroy.
            Destroy(t.gameObject);
        }

        private void Update()
        {
            if (owner == null || Time.time >= until) { Destroy(gameObject); return; }
            // The scale pulses by plus or minus 8 percent at 6 radians per second.
            if (label != null) transform.localScale = Vector3.one * (1f + Mathf.Sin(Time.time * 6f) * 0.08f);
            // armed is cleared on the first hit, so the trigger RPC is sent only once even though
            // destruction waits for the RPC to arrive.
            if (!armed || !owner.data.view.IsMine) return;
            foreach (var p in PlayerManager.instance.players)
            {
                if (p.teamID == owner.teamID || p.data.dead) continue;
                // The reach grows with the player's size: radius 2 and an x scale of 1.5 give 2 +
                // 0.6 = 2.6.
                if (Vector2.Distance(p.transform.position, transform.position) > radius + p.transform.localScale.x * 0.4f) continue;
                armed = false;
                NetworkingManager.RPC(typeof(SoundTrap), nameof(RPCA_Trigger), id, p.playerID);
                return;
            }
        }

        private void OnDestroy()
        {
            // The entry is removed only if it still points to this trap, so destroying an older
            // trap never unregisters a newer one that reused its id.
            if (traps.TryGetValue(id, out var t) && t == this) traps.Remove(id);
        }
    }
}
