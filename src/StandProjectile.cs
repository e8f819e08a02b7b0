/*
 * Creates and simulates short-lived projectiles fired by a player, each set up by kind with its
 * own speed, damage, lifetime, hit radius, sprite and optional homing, spin, wall passing, burn or
 * stun. SpawnVolley works out one angle per shot and calls Spawn for each; Spawn builds a
 * GameObject carrying this component and a SpriteRenderer, fills its fields, and may land it at
 * once on a wall beside the owner. Each frame Update ages the projectile, steers it with Home,
 * linecasts the step through HitsWall (calling Land on a hit), then tests enemy players and calls
 * OnHit before destroying itself. A Knife that hits a wall sticks to that wall's transform and
 * fades out before it expires.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Generic flying stand projectile: knives, nails, bubbles, pages and the like.
    /// Per kind: behaviour, damage and what an impact does.
    /// </summary>
    public class StandProjectile : MonoBehaviour
    {
        /// <summary>
        /// Firing player: its team decides who can be hit, and once it is destroyed the projectile
        /// destroys itself on the next Update.
        /// </summary>
        private Player owner;
        private ProjectileKind kind;
        /// <summary>
        /// World units per second; its direction also drives damage direction, push, facing and the
        /// stuck offset, and homing turns it without changing its length.
        /// </summary>
        private Vector2 vel;
        private float age;
        /// <summary>
        /// Seconds before Update destroys the object; Land replaces it so a stuck knife lasts
        /// StuckTime from the moment of impact.
        /// </summary>
        private float life;
        private float radius;
        private float damage;
        /// <summary>
        /// Kinds that do not set push keep 6; OnHit adds an upward lift only when push is above 10.
        /// </summary>
        private float push = 6f;
        /// <summary>
        /// Passed by ref to TimeStop.HoldsProjectile every frame and read nowhere else in this
        /// class.
        /// </summary>
        private float movedInStop;
        /// <summary>
        /// Zero turns homing off; homeTurn is the most the velocity may rotate, in radians per
        /// second.
        /// </summary>
        private float homeRange;
        private float homeTurn;
        private float burnDps;
        private float stun;
        private float spin;
        private bool passWalls;
        private bool poison;
        private bool upright;
        /// <summary>
        /// Layer mask for wall linecasts, taken from the owner in Spawn before the first HitsWall
        /// call.
        /// </summary>
        private int mask;
        private SpriteRenderer sr;
        /// <summary>
        /// Once true, Update only follows stuckTo and fades; no homing, movement or player hits
        /// take place.
        /// </summary>
        private bool stuck;
        private const float StuckTime = 1.2f;
        private Transform stuckTo;
        /// <summary>
        /// Impact point in stuckTo's local space, so the knife keeps its spot on the wall if that
        /// transform moves.
        /// </summary>
        private Vector3 stuckAt;

        /// <summary>
        /// A count of zero or less spawns nothing; otherwise each shot gets its own angle in
        /// degrees and its own object.
        /// </summary>
        public static void SpawnVolley(Player owner, ProjectileKind kind, Vector2 pos,
                                       float angle, float spread, int count)
        {
            for (int i = 0; i < count; i++)
            {
                float a;
                // A single shot ignores spread, which also keeps the (count - 1) divisor below
                // from being zero.
                if (count == 1) a = angle;
                else if (spread >= 360f) a = angle + 360f * i / count;
                else a = angle - spread / 2f + spread * i / (count - 1);
                Spawn(owner, kind, pos, a);
            }
        }

        private static void Spawn(Player owner, ProjectileKind kind, Vector2 pos, float angle)
        {
            GameObject obj = new GameObject("StandProjectile_" + kind);
            obj.transform.position = pos;
            StandProjectile p = obj.AddComponent<StandProjectile>();
            p.owner = owner;
            p.kind = kind;

            SpriteRenderer sr = obj.AddComponent<SpriteRenderer>();
            sr.sortingOrder = 41;
            p.sr = sr;

            float speed;
            // Each case sets speed, damage, radius, life and sprite; fields a case leaves alone
            // stay zero or false, which turns homing, burn, stun, spin, wall passing and
            // uprightness off, and push stays 6. Page and any kind without its own case take the
            // default branch.
            switch (kind)
            {
                case ProjectileKind.Knife:
                    speed = 30f; p.damage = 14f; p.radius = 0.25f; p.life = 2f;
                    sr.sprite = StandSprites.Knife();
                    break;
                case ProjectileKind.Emerald:
                    speed = 22f; p.damage = 7f; p.radius = 0.3f; p.life = 1.6f;
                    sr.sprite = StandSprites.Emerald();
                    p.homeRange = 8f; p.homeTurn = 2.5f;
                    break;
                case ProjectileKind.Fireball:
                    speed = 16f; p.damage = 15f; p.radius = 0.45f; p.life = 2f;
                    sr.sprite = StandSprites.Ankh();
                    p.burnDps = 6f; p.upright = true;
                    break;
                case ProjectileKind.Nail:
                    speed = 26f; p.damage = 10f; p.radius = 0.25f; p.life = 1.8f;
                    sr.sprite = StandSprites.Nail();
                    p.spin = 1440f;
                    break;
                case ProjectileKind.SpinNail:
                    speed = 12f; p.damage = 35f; p.radius = 0.4f; p.life = 6f;
                    sr.sprite = StandSprites.Nail(); p.spin = 1440f;
                    p.homeRange = 60f; p.homeTurn = 5f;
                    p.passWalls = true; obj.transform.localScale = Vector3.one * 1.8f;
                    break;
                case ProjectileKind.Bearing:
                    speed = 38f; p.damage = 12f; p.radius = 0.2f; p.life = 1.5f;
                    sr.sprite = StandSprites.Bearing();
                    break;
                case ProjectileKind.Blade:
                    speed = 34f; p.damage = 28f; p.radius = 0.35f; p.life = 1.5f;
                    sr.sprite = StandSprites.Knife(); sr.color = new Color(0.85f, 0.92f, 1f);
                    p.push = 14f;
                    obj.transform.localScale = Vector3.one * 1.7f;
                    break;
                case ProjectileKind.Tank:
                    speed = 9f; p.damage = 40f; p.radius = 0.45f; p.life = 7f;
                    sr.sprite = StandSprites.Tank();
                    p.homeRange = 40f; p.homeTurn = 3f; p.push = 22f;
                    p.upright = true;
                    break;
                case ProjectileKind.Shard:
                    speed = 26f; p.damage = 8f; p.radius = 0.25f; p.life = 1.5f;
                    sr.sprite = StandSprites.Emerald(); sr.color = new Color(0.75f, 0.95f, 1f);
                    break;
                case ProjectileKind.Beetle:
                    speed = 20f; p.damage = 12f; p.radius = 0.3f; p.life = 3f;
                    sr.sprite = StandSprites.Emerald(); sr.color = new Color(1f, 0.85f, 0.35f);
                    p.homeRange = 20f; p.homeTurn = 4f;
                    obj.transform.localScale = Vector3.one * 1.2f;
                    break;
                case ProjectileKind.Capsule:
                    speed = 18f; p.damage = 8f; p.radius = 0.35f; p.life = 1.8f;
                    sr.sprite = StandSprites.Capsule();
                    p.burnDps = 8f; p.poison = true; p.spin = 540f;
                    break;
                case ProjectileKind.Bubble:
                    speed = 9f; p.damage = 22f; p.radius = 0.5f; p.life = 4f;
                    sr.sprite = StandSprites.Bubble();
                    p.homeRange = 12f; p.homeTurn = 1.5f; p.push = 18f; p.upright = true;
                    break;
                case ProjectileKind.Disc:
                    speed = 22f; p.damage = 6f; p.radius = 0.35f; p.life = 1.8f;
                    sr.sprite = StandSprites.Disc();
                    p.stun = 0.6f; p.spin = 720f;
                    break;
                case ProjectileKind.HomingNail:
                    speed = 16f; p.damage = 14f; p.radius = 0.3f; p.life = 3f;
                    sr.sprite = StandSprites.Nail(); sr.color = new Color(1f, 0.75f, 0.95f);
                    p.spin = 1080f;
                    p.homeRange = 22f; p.homeTurn = 3.5f;
                    break;
                case ProjectileKind.Tracer:
                    speed = 28f; p.damage = 10f; p.radius = 0.22f; p.life = 2f;
                    sr.sprite = StandSprites.Bearing(); sr.color = new Color(1f, 0.85f, 0.35f);
                    p.homeRange = 18f; p.homeTurn = 4f;
                    break;
                case ProjectileKind.AirBomb:
                    speed = 13f; p.damage = 30f; p.radius = 0.45f; p.life = 2.5f;
                    sr.sprite = StandSprites.Bomb();
                    p.homeRange = 10f; p.homeTurn = 1.5f; p.push = 18f; p.upright = true;
                    break;
                case ProjectileKind.GoBeyond:
                    speed = 34f; p.damage = 35f; p.radius = 0.3f; p.life = 1.6f;
                    sr.sprite = StandSprites.Bubble(); sr.color = new Color(0.85f, 0.95f, 1f);
                    p.spin = 1440f; p.passWalls = true; p.push = 16f;
                    obj.transform.localScale = Vector3.one * 0.7f;
                    break;
                case ProjectileKind.LightSpear:
                    speed = 28f; p.damage = 12f; p.radius = 0.25f; p.life = 1.4f;
                    sr.sprite = StandSprites.Emerald(); sr.color = new Color(1f, 0.97f, 0.75f);
                    obj.transform.localScale = new Vector3(1.6f, 0.8f, 1f);
                    break;
                default:
                    speed = 24f; p.damage = 9f; p.radius = 0.3f; p.life = 1.8f;
                    sr.sprite = StandSprites.Page();
                    p.stun = 0.4f; p.spin = 360f;
                    break;
            }

            // Angle is in degrees counterclockwise from +x; 90 gives (0, 1) times speed.
            p.vel = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * speed;
            p.mask = StandPhysics.ProjectileMask(owner);
            p.Face();
            // fired into a wall right at your feet → it dies on that wall, not flown across the level
            if (!p.passWalls && Vector2.Distance(owner.transform.position, pos) < 2f
                && p.HitsWall(owner.transform.position, pos, out RaycastHit2D wall0))
                p.Land(wall0);
        }

        /// <summary>
        /// Order matters: the owner check comes before the time-stop call that takes the owner, and
        /// the age check comes before the stuck branch so a stuck knife still expires.
        /// </summary>
        private void Update()
        {
            if (owner == null) { Destroy(gameObject); return; }
            // When this returns true the whole frame is skipped, so age stops and the lifetime is
            // paused as well as the movement.
            if (TimeStop.HoldsProjectile(owner, ref movedInStop)) return;

            age += Time.deltaTime;
            if (age >= life) { Destroy(gameObject); return; }

            if (stuck)
            {
                // If the wall object is gone, the knife goes with it.
                if (stuckTo == null) { Destroy(gameObject); return; }
                transform.position = stuckTo.TransformPoint(stuckAt);
                // Alpha stays 1 until the last 0.4 seconds, then falls linearly; with 0.2 seconds
                // left it is 0.5.
                Color c0 = sr.color; c0.a = Mathf.Clamp01((life - age) / 0.4f); sr.color = c0;
                return;
            }

            if (homeRange > 0f) Home();

            Vector2 from = transform.position;
            Vector2 to = from + vel * Time.deltaTime;

            // The whole step is linecast, so a wall anywhere between from and to stops the
            // projectile before it moves.
            if (!passWalls && HitsWall(from, to, out RaycastHit2D wall)) { Land(wall); return; }

            transform.position = to;
            Face();

            // Only the first enemy in list order within reach is hit, then the loop ends;
            // teammates, the owner included, and dead players are skipped.
            foreach (Player p in PlayerManager.instance.players)
            {
                if (p.teamID == owner.teamID || p.data.dead) continue;
                // Reach grows with the target's scale: radius 0.25 against scale 1 gives 0.85
                // units from the endpoint of this frame's step.
                if (Vector2.Distance(to, p.transform.position) > radius + p.transform.localScale.x * 0.6f) continue;
                // Damage and effects are sent only where owner.data.view.IsMine holds; every
                // client still plays the ring and destroys its copy.
                if (owner.data.view.IsMine) OnHit(p);
                // Tank and AirBomb get a 2.5-wide ring, the other kinds 0.6.
                RingFx.Spawn(to, FxColor(), 0.1f,
                             kind == ProjectileKind.Tank || kind == ProjectileKind.AirBomb ? 2.5f : 0.6f,
                             0.25f, true);
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// The hit direction is the flight direction, and base damage and burn rate both pass
        /// through StandStats.Damage with the owner.
        /// </summary>
        private void OnHit(Player p)
        {
            Vector2 dir = vel.normalized;
            p.data.healthHandler.CallTakeDamage(dir * StandStats.Damage(owner, damage), p.transform.position,
                                                null, owner, true);
            // Blade with push 14 gives dir * 14 plus up * 5.6; Knife with push 6 gives dir * 6 and
            // no lift.
            StandNet.SendPush(p, dir * push + (push > 10f ? Vector2.up * push * 0.4f : Vector2.zero), 0.1f);
            // Burn lasts 3 seconds; Capsule passes poison as true, while Fireball burns without
            // it.
            if (burnDps > 0f) Burn.Apply(owner, p, StandStats.Damage(owner, burnDps), 3f, poison);
            if (stun > 0f) StandNet.SendStun(p, stun);
            // Disc also silences for 4 seconds on top of its 0.6-second stun.
            if (kind == ProjectileKind.Disc) StandNet.SendSilence(p, 4f);
            if (kind == ProjectileKind.Bubble || kind == ProjectileKind.Tank || kind == ProjectileKind.AirBomb)
                Sfx.Play("boom", 0.7f, 1.2f);
        }

        /// <summary>Nudges velocity toward the nearest enemy.</summary>
        private void Home()
        {
            Player best = null;
            // Starting at homeRange means only enemies strictly closer than the range are
            // candidates, and the nearest one wins.
            float bestD = homeRange;
            foreach (Player p in PlayerManager.instance.players)
            {
                if (p.teamID == owner.teamID || p.data.dead) continue;
                float d = Vector2.Distance(transform.position, p.transform.position);
                if (d < bestD) { bestD = d; best = p; }
            }
            if (best == null) return;
            Vector2 want = ((Vector2)best.transform.position - (Vector2)transform.position).normalized
                           * vel.magnitude;
            // A max magnitude change of 0 keeps the speed; with homeTurn 2.5 at 60 frames a second
            // each frame turns at most about 0.042 radians, roughly 2.4 degrees.
            vel = Vector3.RotateTowards(vel, want, homeTurn * Time.deltaTime, 0f);
        }

        private void Face()
        {
            // Upright wins over both spin and travel direction.
            if (upright) { transform.rotation = Quaternion.identity; return; }
            if (spin != 0f)
                transform.rotation = Quaternion.Euler(0f, 0f, -age * spin);
            else
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg);
        }

        private bool HitsWall(Vector2 from, Vector2 to, out RaycastHit2D wall)
        {
            wall = default;
            bool hit = false;
            // Every collider on the segment in the mask is returned; only those
            // StandPhysics.IsSolid accepts count, and the one with the smallest fraction, closest
            // to from, is kept.
            RaycastHit2D[] hits = Physics2D.LinecastAll(from, to, mask);
            foreach (RaycastHit2D h in hits)
            {
                if (!StandPhysics.IsSolid(h.collider)) continue;
                if (!hit || h.fraction < wall.fraction) { wall = h; hit = true; }
            }
            return hit;
        }

        /// <summary>Wall hit: knives stick in the wall; everything else just pops.</summary>
        private void Land(RaycastHit2D wall)
        {
            // The ring plays for every kind, whether or not it sticks.
            RingFx.Spawn(wall.point, FxColor(), 0.1f, 0.5f, 0.2f, true);
            bool sticks = kind == ProjectileKind.Knife;
            if (!sticks) { Destroy(gameObject); return; }
            // Pulled back 0.15 units against the flight direction so the knife rests in front of
            // the impact point.
            transform.position = wall.point - vel.normalized * 0.15f;
            stuck = true;
            stuckTo = wall.collider.transform;
            stuckAt = stuckTo.InverseTransformPoint(transform.position);
            // The knife stays StuckTime seconds from here, fading over the last 0.4; landed from
            // Spawn with age 0, life becomes 1.2.
            life = age + StuckTime;
        }

        private Color FxColor()
        {
            // Ring color by kind; Fireball, which Spawn sets up, has no case here and gets the
            // default orange.
            switch (kind)
            {
                case ProjectileKind.Knife: case ProjectileKind.Bearing: case ProjectileKind.Blade:
                    return new Color(0.9f, 0.9f, 1f, 0.8f);
                case ProjectileKind.Emerald: return new Color(0.3f, 1f, 0.5f, 0.8f);
                case ProjectileKind.Shard: return new Color(0.7f, 0.95f, 1f, 0.8f);
                case ProjectileKind.Beetle: return new Color(1f, 0.85f, 0.35f, 0.8f);
                case ProjectileKind.Capsule: return new Color(0.6f, 0.9f, 0.3f, 0.8f);
                case ProjectileKind.Page: return new Color(1f, 0.97f, 0.88f, 0.8f);
                case ProjectileKind.Bubble: return new Color(0.75f, 0.9f, 1f, 0.8f);
                case ProjectileKind.Disc: return new Color(0.95f, 0.95f, 1f, 0.8f);
                case ProjectileKind.Tank: case ProjectileKind.AirBomb:
                    return new Color(1f, 0.55f, 0.15f, 0.9f);
                case ProjectileKind.Tracer: return new Color(1f, 0.85f, 0.35f, 0.8f);
                case ProjectileKind.GoBeyond: return new Color(0.8f, 0.9f, 1f, 0.9f);
                case ProjectileKind.LightSpear: return new Color(1f, 0.97f, 0.75f, 0.9f);
                case ProjectileKind.Nail: case ProjectileKind.SpinNail: case ProjectileKind.HomingNail:
                    return new Color(1f, 0.6f, 0.85f, 0.8f);
                default: return new Color(1f, 0.5f, 0.1f, 0.9f);
            }
        }
    }
}
