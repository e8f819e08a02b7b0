/*
 * Each ability effect is a pair of methods. A Send method flattens its arguments into primitives
 * (player IDs, vector components, colour channels) and broadcasts them with NetworkingManager.RPC.
 * The matching UnboundRPC handler rebuilds the values on each receiving client and starts the
 * effect there. Handlers find players by ID through FindPlayer and return early when the player is
 * missing, and most also when the player is dead. The nameof target and the argument order in each
 * Send call must match the handler's parameter list exactly, or the call will not line up with its
 * receiver.
 */
using System.Collections.Generic;
using UnityEngine;
using HarmonyLib;
using UnboundLib;
using UnboundLib.Networking;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Networked visuals and ability effects. The owner does the real hit detection locally; RPCs only tell
    /// everyone else (and the target) to play the effect. Stand-specific ones live in each stand's file.
    /// </summary>
    public static class StandNet
    {
        /// <summary>
        /// Returns null when there is no PlayerManager or no player has this ID. List.Find returns
        /// the first match.
        /// </summary>
        public static Player FindPlayer(int id) => PlayerManager.instance == null ? null : PlayerManager.instance.players.Find(p => p.playerID == id);

        public static void SendFx(Player owner, int fx, Vector2 dir, Vector2 at)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Fx), owner.playerID, fx, dir.x, dir.y, at.x, at.y);
        }

        [UnboundRPC]
        public static void RPCA_Fx(int playerId, int fx, float dx, float dy, float x, float y)
        {
            Player p = FindPlayer(playerId);
            // Does nothing when the player has no Stand component. What the fx code means is left
            // to Stand.PlayFx.
            Stand s = p == null ? null : p.GetComponent<Stand>();
            if (s != null) s.PlayFx(fx, new Vector2(dx, dy), new Vector2(x, y));
        }

        // ---------- the things a stand makes happen ----------

        public static void SendShout(Vector2 at, string text, Color c, float size)
        {
            // Only r, g and b are sent, so shouts are always drawn fully opaque.
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Shout), at.x, at.y, text, c.r, c.g, c.b, size);
        }

        [UnboundRPC]
        public static void RPCA_Shout(float x, float y, string text, float r, float g, float b, float size)
        {
            // Every shout gets the same 1.1 second life and an upward drift of 0.6 units per
            // second, whatever the sender wanted.
            PopText.Spawn(text, new Vector3(x, y), new Color(r, g, b), size, 1.1f, Vector3.up * 0.6f);
        }

        public static void SendRing(Vector2 at, Color c, float from, float to, float life, bool filled)
        {
            // Unlike the other senders, the ring keeps the colour's alpha channel.
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Ring), at.x, at.y, c.r, c.g, c.b, c.a, from, to, life, filled);
        }

        [UnboundRPC]
        public static void RPCA_Ring(float x, float y, float r, float g, float b, float a, float from, float to, float life, bool filled)
        {
            RingFx.Spawn(new Vector2(x, y), new Color(r, g, b, a), from, to, life, filled);
        }

        public static void SendLine(Vector2 from, Vector2 to, int sprite, Color c, float thickness, float life)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Line), from.x, from.y, to.x, to.y, sprite, c.r, c.g, c.b, thickness, life);
        }

        [UnboundRPC]
        public static void RPCA_Line(float x1, float y1, float x2, float y2, int sprite, float r, float g, float b, float thickness, float life)
        {
            // Sprite code 1 chooses the zipper sprite and plays a zip sound. Any other value falls
            // back to the plain line sprite with no sound.
            LineFx.Spawn(new Vector2(x1, y1), new Vector2(x2, y2), sprite == 1 ? StandSprites.Zipper() : StandSprites.Line(), new Color(r, g, b), thickness, life);
            if (sprite == 1) Sfx.Play("zip", 0.7f, 1f);
        }

        public static void SendLightning(Vector2 at, Color c)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Lightning), at.x, at.y, c.r, c.g, c.b);
        }

        [UnboundRPC]
        public static void RPCA_Lightning(float x, float y, float r, float g, float b)
        {
            Color c = new Color(r, g, b);
            Vector2 end = new Vector2(x, y);
            // The bolt starts 16 units above the target, shifted sideways by up to 2 units. Each
            // client rolls its own random values, so the bolt's shape can differ between machines.
            Vector2 start = end + new Vector2(UnityEngine.Random.Range(-2f, 2f), 16f);
            Vector2[] pts = new Vector2[8];
            for (int i = 0; i < pts.Length; i++)
            {
                // The eight points are evenly spaced at steps of i/7. Only the six inner points
                // get up to 0.9 units of sideways jitter, so the bolt always starts and ends at
                // the chosen spots.
                pts[i] = Vector2.Lerp(start, end, i / (float)(pts.Length - 1));
                if (i > 0 && i < pts.Length - 1) pts[i].x += UnityEngine.Random.Range(-0.9f, 0.9f);
            }
            // Seven segments join the eight points, and each segment is drawn twice.
            for (int i = 0; i < pts.Length - 1; i++)
            {
                // A coloured bolt on a white core, so it reads against any backdrop.
                LineFx.Spawn(pts[i], pts[i + 1], StandSprites.Line(), c, 0.9f, 0.35f);
                LineFx.Spawn(pts[i], pts[i + 1], StandSprites.Line(), Color.white, 0.35f, 0.35f);
            }
            // A filled ring grows from 0.3 to 2.5 units over 0.4 seconds at the impact point.
            RingFx.Spawn(end, new Color(c.r, c.g, c.b, 0.9f), 0.3f, 2.5f, 0.4f, true);
            Sfx.Play("boom", 0.8f, 1.3f);
        }

        public static void SendVolley(Player owner, ProjectileKind kind, Vector2 pos, float angle, float spread, int count)
        {
            // The projectile kind travels as an int and is cast back to ProjectileKind on arrival.
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Volley), owner.playerID, (int)kind, pos.x, pos.y, angle, spread, count);
        }

        [UnboundRPC]
        public static void RPCA_Volley(int playerId, int kind, float x, float y, float angle, float spread, int count)
        {
            Player owner = FindPlayer(playerId);
            // If the owner cannot be found on this client, no projectiles spawn here and no sound
            // plays.
            if (owner == null) return;
            StandProjectile.SpawnVolley(owner, (ProjectileKind)kind, new Vector2(x, y), angle, spread, count);
            Sfx.Play("whoosh", 0.45f, 1.5f);
        }

        public static void SendSilence(Player target, float seconds)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Silence), target.playerID, seconds);
        }

        [UnboundRPC]
        public static void RPCA_Silence(int targetId, float seconds)
        {
            Player p = FindPlayer(targetId);
            // Silence is skipped for dead targets. TimeErase, Heal, Stun, Slow, BurnFx,
            // ReturnToZero, Resist, Speed, Push and Move make the same check.
            if (p != null && !p.data.dead) StandSilence.Apply(p, seconds);
        }

        public static void SendTimeStop(Player owner, float duration)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_TimeStop), owner.playerID, duration);
        }

        [UnboundRPC]
        public static void RPCA_TimeStop(int playerId, float duration)
        {
            Player p = FindPlayer(playerId);
            // Unlike most handlers here, time stop begins even when the owner is dead.
            if (p != null) TimeStop.Begin(p, duration);
        }

        // ---------- ability payloads ----------

        public static void SendTimeErase(Player owner, float duration)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_TimeErase), owner.playerID, duration);
        }

        [UnboundRPC]
        public static void RPCA_TimeErase(int playerId, float duration)
        {
            Player p = FindPlayer(playerId);
            if (p != null && !p.data.dead) TimeErase.Apply(p, duration);
        }

        public static void SendHeal(Player target, float amount)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Heal), target.playerID, amount);
        }

        [UnboundRPC]
        public static void RPCA_Heal(int targetId, float amount)
        {
            Player target = FindPlayer(targetId);
            if (target == null || target.data.dead) return;
            // The heal runs on every client that receives the RPC, not only on the target's own
            // machine.
            target.data.healthHandler.Heal(amount);
            Sfx.Play("chime", 0.6f, 1f);
            // The amount is rounded for display, so a heal of 12.6 shows as "+13". The text starts
            // 1.5 units above the target and rises for 0.7 seconds.
            PopText.Spawn("+" + Mathf.RoundToInt(amount), target.transform.position + Vector3.up * 1.5f, new Color(0.5f, 1f, 0.6f), 5f, 0.7f, Vector3.up * 1.5f);
        }

        public static void SendStun(Player target, float seconds)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Stun), target.playerID, seconds);
        }

        [UnboundRPC]
        public static void RPCA_Stun(int targetId, float seconds)
        {
            Player target = FindPlayer(targetId);
            // A target without a stun handler is skipped rather than failing.
            if (target == null || target.data.dead || target.data.stunHandler == null) return;
            target.data.stunHandler.AddStun(seconds);
        }

        public static void SendSlow(Player target, float amount)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Slow), target.playerID, amount);
        }

        [UnboundRPC]
        public static void RPCA_Slow(int targetId, float amount)
        {
            Player target = FindPlayer(targetId);
            // A missing stats component is treated like a dead target, and the slow is dropped.
            if (target == null || target.data.dead || target.data.stats == null) return;
            target.data.stats.RPCA_AddSlow(amount, false);
        }

        public static void SendBurnFx(Player target, float seconds, bool poison)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_BurnFx), target.playerID, seconds, poison);
        }

        [UnboundRPC]
        public static void RPCA_BurnFx(int targetId, float seconds, bool poison)
        {
            Player target = FindPlayer(targetId);
            if (target != null && !target.data.dead) BurnVisual.Apply(target, seconds, poison);
        }

        public static void SendReturnToZero(Player owner, float seconds, string label = "RETURN TO ZERO")
        {
            // When no label is given, callers get the default "RETURN TO ZERO".
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_ReturnToZero), owner.playerID, seconds, label);
        }

        [UnboundRPC]
        public static void RPCA_ReturnToZero(int playerId, float seconds, string label)
        {
            Player owner = FindPlayer(playerId);
            if (owner != null && !owner.data.dead) ReturnToZero.Apply(owner, seconds, label);
        }

        public static void SendResist(Player target, float multiplier, float seconds, Color color)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Resist), target.playerID, multiplier, seconds, color.r, color.g, color.b);
        }

        [UnboundRPC]
        public static void RPCA_Resist(int targetId, float multiplier, float seconds, float r, float g, float b)
        {
            Player target = FindPlayer(targetId);
            // The resist colour always arrives with alpha 0.9, because alpha is not part of the
            // message.
            if (target != null && !target.data.dead) DamageResist.Apply(target, multiplier, seconds, new Color(r, g, b, 0.9f));
        }

        public static void SendDrop(Player owner, Vector2 at, float radius, float delay, float damage, float stun)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Drop), owner.playerID, at.x, at.y, radius, delay, damage, stun);
        }

        [UnboundRPC]
        public static void RPCA_Drop(int playerId, float x, float y, float radius, float delay, float damage, float stun)
        {
            Player owner = FindPlayer(playerId);
            // There is no dead check on the owner, so a drop strike that was already sent still
            // spawns after its owner dies. The virus cloud below behaves the same way.
            if (owner != null) DropStrike.Spawn(owner, new Vector2(x, y), radius, delay, damage, stun);
        }

        public static void SendVirusCloud(Player owner, Vector2 pos, float radius, float dps, float seconds)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_VirusCloud), owner.playerID, pos.x, pos.y, radius, dps, seconds);
        }

        [UnboundRPC]
        public static void RPCA_VirusCloud(int playerId, float x, float y, float radius, float dps, float seconds)
        {
            Player owner = FindPlayer(playerId);
            if (owner != null) VirusCloud.Spawn(owner, new Vector2(x, y), radius, dps, seconds);
        }

        public static void SendSpeed(Player target, float multiplier, float seconds)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Speed), target.playerID, multiplier, seconds);
        }

        [UnboundRPC]
        public static void RPCA_Speed(int targetId, float multiplier, float seconds)
        {
            Player target = FindPlayer(targetId);
            if (target != null && !target.data.dead) SpeedBoost.Apply(target, multiplier, seconds);
        }

        public static void SendPush(Player target, Vector2 velocity, float duration)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Push), target.playerID, velocity.x, velocity.y, duration);
        }

        [UnboundRPC]
        public static void RPCA_Push(int targetId, float vx, float vy, float duration)
        {
            Player target = FindPlayer(targetId);
            if (target == null || target.data.dead) return;
            StandPush.Apply(target, new Vector2(vx, vy), duration);
        }

        public static void SendMove(Player target, Vector2 pos)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_Move), target.playerID, pos.x, pos.y);
        }

        [UnboundRPC]
        public static void RPCA_Move(int targetId, float x, float y)
        {
            Player target = FindPlayer(targetId);
            if (target == null || target.data.dead) return;
            Sfx.Play("whoosh", 0.7f, 1f);
            // Returning here still leaves the sound playing on every client.
            if (!target.data.view.IsMine) return;          // the player themselves moves; others see it via sync
            target.transform.position = new Vector3(x, y, target.transform.position.z);
            // The player's stored velocity is zeroed through the field accessor, so old momentum
            // does not carry them past the new position.
            StandPush.VelocityRef(target.data.playerVel) = Vector2.zero;
        }

        public static void SendGunOut(Player p, bool gunOut)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_GunOut), p.playerID, gunOut);
        }

        [UnboundRPC]
        public static void RPCA_GunOut(int playerId, bool gunOut)
        {
            Player p = FindPlayer(playerId);
            if (p != null) GunHolster.Of(p).SetGunOut(gunOut);
        }

        public static void SendObjectPush(Player owner, Vector2 origin, Vector2 dir, float reach, float arc, float force)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_ObjectPush), owner.playerID, origin.x, origin.y, dir.x, dir.y, reach, arc, force);
        }

        [UnboundRPC]
        public static void RPCA_ObjectPush(int playerId, float x, float y, float dx, float dy, float reach, float arc, float force)
        {
            // The owner may be null here. The push still happens, with null passed in place of the
            // owner's data.
            Player owner = FindPlayer(playerId);
            Vector2 origin = new Vector2(x, y);
            Vector2 dir = new Vector2(dx, dy);
            // An object with several colliders is pushed only once, because its first collider
            // adds it to this set.
            HashSet<NetworkPhysicsObject> hit = new HashSet<NetworkPhysicsObject>();
            // The overlap has no layer mask, so it catches colliders on every layer within reach.
            foreach (Collider2D c in Physics2D.OverlapCircleAll(origin, reach))
            {
                NetworkPhysicsObject obj = c != null ? c.GetComponentInParent<NetworkPhysicsObject>() : null;
                if (obj == null || hit.Contains(obj)) continue;
                // Distance and angle are measured to the closest point on the collider's bounds,
                // and that point is also where the push is applied.
                Vector2 at = c.bounds.ClosestPoint(origin);
                Vector2 toward = at - origin;
                // Anything within 0.8 units is hit from any direction. Further out, the object
                // must lie within arc degrees of dir. With arc 45, an object 2 units away and 90
                // degrees off to the side is skipped.
                if (toward.magnitude > 0.8f && Vector2.Angle(dir, toward) > arc) continue;
                hit.Add(obj);
                // Networked: every player sees it move, not just the one holding the stand.
                obj.BulletPush(dir * force, obj.transform.InverseTransformPoint(at), owner != null ? owner.data : null);
            }
        }

        // The things a stand device makes happen, where other players see it too
        public static void SendEraseBullets(Player owner, Vector2 origin, Vector2 dir, float reach, float arc)
        {
            NetworkingManager.RPC(typeof(StandNet), nameof(RPCA_EraseBullets), owner.playerID, origin.x, origin.y, dir.x, dir.y, reach, arc);
        }

        [UnboundRPC]
        public static void RPCA_EraseBullets(int playerId, float x, float y, float dx, float dy, float reach, float arc)
        {
            Player owner = FindPlayer(playerId);
            if (owner == null) return;
            Vector2 origin = new Vector2(x, y);
            Vector2 dir = new Vector2(dx, dy);
            // Each call scans every ProjectileHit in the scene.
            foreach (ProjectileHit p in Object.FindObjectsOfType<ProjectileHit>())
            {
                if (p == null) continue;
                // Bullets from the owner's team are spared. Bullets with no ownPlayer are erased
                // like enemy ones.
                if (p.ownPlayer != null && p.ownPlayer.teamID == owner.teamID) continue;
                Vector2 toward = (Vector2)p.transform.position - origin;
                // Here the reach test is done by hand and uses the bullet's position, not a
                // collider's bounds. Past 0.8 units, the same arc rule as the object push applies.
                if (toward.magnitude > reach) continue;
                if (toward.magnitude > 0.8f && Vector2.Angle(dir, toward) > arc) continue;
                MoveTransform mt = p.GetComponent<MoveTransform>();
                // The bullet is not destroyed. Its movement is switched off and it is moved to
                // 9999, 9999, far from the play area.
                if (mt != null) mt.enabled = false;
                p.transform.position = new Vector3(9999f, 9999f, p.transform.position.z);
            }
        }
    }
}
