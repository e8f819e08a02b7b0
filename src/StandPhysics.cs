using HarmonyLib;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>Wall-honesty checks shared by every stand and simulator, so no move can be taken to a spot a
    /// player could never stand in.</summary>
    public static class StandPhysics
    {
        /// <summary>The full world mask for a player, ground and walls.</summary>
        public static int Mask(Player p)
        {
            int mask = LayerMask.GetMask("Default");
            // When the ground mask cannot be read, this quietly falls back to the Default layer
            // only.
            try { if (p != null) mask |= GroundMaskRef(p.data).value; } catch { }
            return mask;
        }

        /// <summary>Also covers the layers the player's own bullets collide with, taken from the ray trails of
        /// the projectiles their gun spawns.</summary>
        public static int ProjectileMask(Player p)
        {
            int mask = Mask(p);
            try
            {
                Gun g = p != null && p.data.weaponHandler != null ? p.data.weaponHandler.gun : null;
                if (g != null && g.projectiles != null)
                {
                    foreach (ProjectilesToSpawn ps in g.projectiles)
                    {
                        RayCastTrail rc = ps != null && ps.objectToSpawn != null ? ps.objectToSpawn.GetComponentInChildren<RayCastTrail>(true) : null;
                        // Adds every layer any of the gun's projectile trails can hit, so bullets
                        // and moves agree on what a wall is.
                        if (rc != null) mask |= rc.mask.value;
                    }
                }
            }
            catch { }
            return mask;
        }

        /// <summary>A thin wall the path just crosses is still a wall, and should stop a move.</summary>
        private static bool Blocked(Vector2 a, Vector2 b, int mask)
        {
            foreach (RaycastHit2D h in Physics2D.LinecastAll(a, b, mask))
            {
                // LinecastAll is used because a trigger or body hit first must not hide a solid
                // wall further along.
                if (IsSolid(h.collider)) return true;
            }
            return false;
        }

        /// <summary>A wall has to count even when it has no script anywhere on it. Any collider that is not a
        /// trigger and not a body is something you cannot stand inside, which is all that matters here.</summary>
        public static bool IsSolid(Collider2D c)
        {
            if (c == null || c.isTrigger) return false;
            // Players and bullets are excluded, so bodies and shots never block a move or a spot.
            if (c.GetComponentInParent<Player>() != null) return false;
            if (c.GetComponentInParent<ProjectileHit>() != null) return false;
            return true;
        }

        /// <summary>True when no solid collider overlaps the given circle.</summary>
        public static bool IsClear(Vector2 pos, float radius, int mask)
        {
            foreach (Collider2D col in Physics2D.OverlapCircleAll(pos, radius, mask))
            {
                if (IsSolid(col)) return false;
            }
            return true;
        }

        /// <summary>The approximate body radius of a player, scaled by their size.</summary>
        public static float BodyRadius(Player p)
        {
            // The scale is clamped to 0.7 through 2.5, so the radius stays between 0.245 and
            // 0.875. A scale of 1 gives 0.35.
            return 0.35f * Mathf.Clamp(p.transform.localScale.y, 0.7f, 2.5f);
        }

        /// <summary>The first clear spot at the position or a little above it, or null when all of them are
        /// inside a wall.</summary>
        public static Vector2? OpenSpot(Vector2 pos, float radius, int mask)
        {
            const float step = 1.2f;
            for (int i = 0; i <= 2; i++)
            {
                // Tries three heights: for radius 0.35 these are the spot, 0.42 above it and 0.84
                // above it.
                Vector2 spot = pos + Vector2.up * i * radius * step;
                if (IsClear(spot, radius, mask)) return spot;
            }
            return null;
        }

        /// <summary>The furthest clear spot in a direction, rather than the whole distance when the path
        /// is walled. Charge moves need a target that cannot be placed in a wall.</summary>
        public static Vector2? FurthestClear(Player p, Vector2 dir, float distance, bool throughWalls)
        {
            Vector2 from = p.transform.position;
            int mask = Mask(p);
            float radius = BodyRadius(p);
            if (throughWalls)
            {
                // Searches from the full distance back toward the player in 0.5 steps, stopping at
                // 1. A distance below 1 always gives null.
                for (float dist = distance; dist >= 1f; dist -= 0.5f)
                {
                    Vector2? spot = OpenSpot(from + dir * dist, radius, mask);
                    if (spot != null) return spot;
                }
                return null;
            }

            // Stops at the wall it hits. The space next to that wall is still clear, but the path there
            // passes through the wall itself, so the whole line is checked rather than just the place.
            Vector2? best = null;
            Vector2 last = from;
            // Walks outward in 0.5 steps. When the very first step is walled, the result is null
            // rather than the start.
            for (float dist = 0.5f; dist <= distance; dist += 0.5f)
            {
                Vector2? spot = OpenSpot(from + dir * dist, radius, mask);
                // The line is checked from the last accepted spot to the new one, which may
                // already be lifted. The first spot that is walled or cut off ends the walk.
                if (spot == null || Blocked(last, spot.Value, mask)) break;
                best = last = spot.Value;
            }
            return best;
        }

        /// <summary>
        /// Reads CharacterData's private "groundMask" field by name; Mask swallows the error if it
        /// is missing.
        /// </summary>
        private static readonly AccessTools.FieldRef<CharacterData, LayerMask> GroundMaskRef =
            AccessTools.FieldRefAccess<CharacterData, LayerMask>("groundMask");
    }
}
