/*
 * Stops time for everyone outside the caster's team, with the single running stop held in a static
 * field. Begin clears any running stop, creates a persistent object and calls Freeze. Freeze pins
 * each non-exempt enemy through TimeFrozen, stuns them, then builds the screen tint, the ring and
 * an optional colour grading volume. Each frame Update disables projectile movement, letting
 * teammates' and exempt players' shots fly for a moment first, and fades the effects. Destroying
 * the object, at timeout or through End, re-enables those projectiles, releases the pinned players
 * and removes the volume.
 */
using System.Collections.Generic;
using ModdingUtils.Utils;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace BizarreJoJoStands
{
    public class TimeStop : MonoBehaviour
    {
        /// <summary>
        /// One limit serves both FreezeBullets and HoldsProjectile: a mover's projectile keeps
        /// flying for 0.12 s before it is held.
        /// </summary>
        private const float OwnBulletTravel = 0.12f;
        private static readonly Color Tint = new Color(0.35f, 0.25f, 0.6f, 0.32f);
        private const float FadeIn = 0.25f;
        private const float FadeOut = 0.35f;

        /// <summary>
        /// Enemies allowed to move in stopped time, filled once by Freeze. IsMover also counts
        /// everyone on the owner's team, and those players are never added here.
        /// </summary>
        private readonly HashSet<Player> movers = new HashSet<Player>();
        /// <summary>
        /// Records when FreezeBullets first saw each mover's projectile. Entries stay until the
        /// object is destroyed.
        /// </summary>
        private readonly Dictionary<MoveTransform, float> firstSeen = new Dictionary<MoveTransform, float>();
        /// <summary>
        /// Projectiles this instance disabled. Later scans skip them, and only these are re-enabled
        /// in OnDestroy.
        /// </summary>
        private readonly HashSet<MoveTransform> frozenBullets = new HashSet<MoveTransform>();
        private readonly List<TimeFrozen> frozenPlayers = new List<TimeFrozen>();

        private static TimeStop active;
        private Player owner;
        private float start;
        private float end;
        private float nextTick;
        private Image overlay;
        private SpriteRenderer ring;
        private PostProcessVolume colors;

        public static bool IsActive => active != null;

        public static bool IsFrozen(Player p)
        {
            return p != null && p.GetComponent<TimeFrozen>() != null;
        }

        public static bool CanMoveInStoppedTime(Player p)
        {
            // Star Platinum and The World users, and erased players, are exempt.
            return p != null && (p.GetComponent<StarPlatinumStand>() != null || p.GetComponent<TheWorldStand>() != null
                                 || TimeErase.IsErased(p));
        }

        /// <summary>Whether a projectile is held during time stop. A moving player's
        /// projectile flies for a short moment first; the time it has moved is counted
        /// up in movedDuringStop.</summary>
        public static bool HoldsProjectile(Player projectileOwner, ref float movedDuringStop)
        {
            // With no stop running the counter is reset, so a projectile starts counting afresh in
            // the next stop.
            if (active == null || active.owner == null)
            {
                movedDuringStop = 0f;
                return false;
            }
            if (active.IsMover(projectileOwner))
            {
                // The counter grows by each frame's time. At 60 fps, about 0.0167 s per frame,
                // seven frames give 0.117, so the projectile is held from the eighth frame at
                // 0.133.
                movedDuringStop += Time.deltaTime;
                return movedDuringStop > OwnBulletTravel;
            }
            // Projectiles of any player outside the owner's team and the movers set are held at
            // once.
            return true;
        }

        private bool IsMover(Player p)
        {
            // Same-team players, the owner included, count as movers whether or not they are in
            // the set.
            return p != null && (p.teamID == owner.teamID || movers.Contains(p));
        }

        public static void Begin(Player owner, float duration)
        {
            // Ending first keeps a single stop. DestroyImmediate runs the old instance's OnDestroy
            // right away, so its players and projectiles are released before the new freeze
            // starts.
            End();
            var go = new GameObject("TimeStop");
            DontDestroyOnLoad(go);
            active = go.AddComponent<TimeStop>();
            active.owner = owner;
            active.start = Time.time;
            active.end = Time.time + duration;
            active.nextTick = Time.time + 0.5f;
            active.Freeze(duration);
            Debug.Log("[JoJo] player " + owner.playerID + " stopped time for " + duration + "s");
        }

        public static void End()
        {
            if (active != null) DestroyImmediate(active.gameObject);
            active = null;
        }

        private void Freeze(float duration)
        {
            foreach (var p in PlayerManager.instance.players)
            {
                if (p == owner || p.teamID == owner.teamID || p.data.dead)
                {
                    continue;
                }
                if (CanMoveInStoppedTime(p))
                {
                    movers.Add(p);
                    if (!TimeErase.IsErased(p))
                        PopText.Spawn("I CAN MOVE TOO!", p.transform.position + Vector3.up * 2.6f,
                            new Color(0.9f, 0.85f, 1f), 6f, 1.4f, Vector3.up * 0.4f);
                    continue;
                }
                frozenPlayers.Add(TimeFrozen.Apply(p));
                if (p.data.stunHandler != null) p.data.stunHandler.AddStun(duration);
            }

            BuildOverlay();
            BuildColors();
            Sfx.Play("timestop");
            var world = owner.GetComponent<TheWorldStand>() != null;
            PopText.Spawn(world ? "ZA WARUDO!" : "STAR PLATINUM: THE WORLD",
                owner.transform.position + Vector3.up * 3f,
                world ? new Color(1f, 0.85f, 0.3f) : new Color(0.85f, 0.8f, 1f), 9f, 1.4f, Vector3.up * 0.4f);
        }

        private void Update()
        {
            if (owner == null || Time.time >= end)
            {
                Destroy(gameObject);
                return;
            }

            FreezeBullets();

            if (Time.time >= nextTick)
            {
                nextTick = Time.time + 0.5f;
                Sfx.Play("tick", 0.5f);
            }

            var elapsed = Time.time - start;
            var left = end - Time.time;
            // Fade rises over the first 0.25 s and falls over the last 0.35 s. In a 3 s stop it is
            // 0.4 at 0.1 s elapsed, and about 0.29 with 0.1 s left.
            var fade = Mathf.Min(Mathf.Clamp01(elapsed / FadeIn), Mathf.Clamp01(left / FadeOut));
            if (overlay != null)
            {
                var c = Tint;
                c.a *= fade * (colors != null ? 0.5f : 1f);
                overlay.color = c;
            }
            if (colors != null)
            {
                colors.weight = fade;
            }
            if (ring != null)
            {
                // The ring grows from 0.5 to 60 over the first 0.45 s and shrinks from 60 back
                // toward 0.5 over the last 0.3 s. In between the radius is 0, so the ring is
                // hidden.
                var r = elapsed < 0.45f
                    ? Mathf.Lerp(0.5f, 60f, elapsed / 0.45f)
                    : left < 0.3f ? Mathf.Lerp(0.5f, 60f, left / 0.3f) : 0f;
                ring.enabled = r > 0f;
                ring.transform.position = owner.transform.position;
                ring.transform.localScale = Vector3.one * r;
                ring.color = new Color(0.8f, 0.75f, 1f, 0.8f);
            }
        }

        private void FreezeBullets()
        {
            // Every MoveTransform in the scene is scanned each frame, so projectiles fired during
            // the stop are caught as well.
            foreach (var move in FindObjectsOfType<MoveTransform>())
            {
                if (move == null || !move.enabled || frozenBullets.Contains(move)) continue;
                var hit = move.GetComponent<ProjectileHit>();
                if (hit == null) continue;
                // A moving player's shots fly briefly before they stop too.
                if (IsMover(hit.ownPlayer))
                {
                    if (!firstSeen.TryGetValue(move, out float since))
                    {
                        firstSeen[move] = Time.time;
                        continue;
                    }
                    if (Time.time - since < OwnBulletTravel)
                    {
                        continue;
                    }
                }
                // Turning the MoveTransform off stops the projectile in place until OnDestroy
                // turns it back on.
                move.enabled = false;
                frozenBullets.Add(move);
            }
        }

        private void BuildOverlay()
        {
            try
            {
                var go = new GameObject("TimeStopOverlay");
                go.transform.SetParent(transform, false);
                var canvas = go.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.sortingOrder = 50;

                var tint = new GameObject("Tint", typeof(RectTransform));
                tint.transform.SetParent(go.transform, false);
                var rt = (RectTransform)tint.transform;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
                overlay = tint.AddComponent<Image>();
                overlay.raycastTarget = false;
                overlay.color = new Color(0f, 0f, 0f, 0f);
            }
            catch (System.Exception e)
            {
                Debug.Log("[JoJo] no time stop overlay: " + e.Message);
            }

            var ringObj = new GameObject("TimeStopRing");
            ringObj.transform.SetParent(transform, false);
            ring = ringObj.AddComponent<SpriteRenderer>();
            ring.sprite = StandSprites.Ring();
            ring.sortingOrder = 55;
            ring.enabled = false;
        }

        private void BuildColors()
        {
            // The colour shift is opt-in through StandConfig. When it is off, colors stays null
            // and the overlay keeps its full tint alpha.
            if (StandConfig.TimeStopColors == null || !StandConfig.TimeStopColors.Value) return;
            try
            {
                var layer = FindObjectOfType<PostProcessLayer>();
                if (layer == null) return;
                // QuickVolume takes a layer index, not the bitmask the layer stores.
                var mask = layer.volumeLayer.value;
                int index = -1;
                // The loop stops at the lowest set bit, so a mask of 256 gives index 8.
                for (int i = 0; i < 32 && index < 0; i++)
                    if ((mask & (1 << i)) != 0) index = i;
                if (index < 0) return;

                var grading = ScriptableObject.CreateInstance<ColorGrading>();
                grading.enabled.Override(true);
                grading.hueShift.Override(180f);
                grading.saturation.Override(-35f);
                grading.contrast.Override(35f);
                colors = PostProcessManager.instance.QuickVolume(index, 100f, grading);
                colors.weight = 0f;
            }
            catch (System.Exception e)
            {
                colors = null;
                Debug.Log("[JoJo] no time stop colours: " + e.Message);
            }
        }

        private void OnDestroy()
        {
            foreach (var m in frozenBullets)
                if (m != null) m.enabled = true;
            frozenBullets.Clear();

            // Release applies any push collected while the player was pinned.
            foreach (var f in frozenPlayers)
                if (f != null) f.Release();
            frozenPlayers.Clear();

            if (colors != null)
            {
                try { RuntimeUtilities.DestroyVolume(colors, true, true); }
                catch (System.Exception e) { Debug.Log("[JoJo] time stop colours left behind: " + e.Message); }
            }
            Sfx.Play("timeresume", 0.8f);

            // Update's Destroy is deferred, so a newer stop may already be in active by the time
            // this runs, and it must not be cleared.
            if (active == this) active = null;
        }
    }
}
