/*
 * A delayed area strike. Spawn builds a root object with a shadow and a falling body as children.
 * Over the delay, Update grows and darkens the shadow while the body drops. Then Land plays the
 * impact effects on every instance, and on the owner's instance alone damages and stuns enemies in
 * range, before destroying the whole object.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace BizarreJoJoStands
{
    // ROAD ROLLER DA: a roller falls onto a point over a short delay, then damages and stuns
    // every enemy within the radius.
    public class DropStrike : MonoBehaviour
    {
        private Player owner;
        private Vector2 at;
        private float born, delay, radius, damage, stun;
        private SpriteRenderer shadow, body;

        public static void Spawn(Player owner, Vector2 at, float radius, float delay, float damage, float stun)
        {
            GameObject go = new GameObject("DropStrike");
            DropStrike d = go.AddComponent<DropStrike>();
            d.owner = owner;
            d.at = at;
            d.radius = radius;
            d.delay = delay;
            d.damage = damage;
            d.stun = stun;
            d.born = Time.time;

            d.shadow = new GameObject("Shadow").AddComponent<SpriteRenderer>();
            d.shadow.transform.SetParent(go.transform, false);
            d.shadow.sprite = StandSprites.Glow();
            d.shadow.sortingOrder = 40;

            d.body = new GameObject("Body").AddComponent<SpriteRenderer>();
            d.body.transform.SetParent(go.transform, false);
            d.body.sprite = StandSprites.RoadRoller();
            d.body.sortingOrder = 45;

            // Calling Update now places the shadow and body before the first frame renders.
            d.Update();
        }

        private void Update()
        {
            // t is the fraction of the delay elapsed, and reaching one triggers the landing
            // exactly once before the object is destroyed.
            float t = (Time.time - born) / delay;
            if (t >= 1f) { Land(); return; }

            shadow.transform.position = at;
            // The shadow's diameter grows from 30% to 100% of twice the radius while its alpha
            // rises from 0 to 0.5.
            shadow.transform.localScale = Vector3.one * radius * 2f * Mathf.Lerp(0.3f, 1f, t);
            shadow.color = new Color(0f, 0f, 0f, 0.5f * t);

            // Using t² makes the fall accelerate. The body starts 18 units up and is still at 13.7
            // halfway, since 18 + (0.8 - 18) × 0.25 = 13.7. It ends 0.8 above the point.
            body.transform.position = at + Vector2.up * Mathf.Lerp(18f, 0.8f, t * t);
            body.transform.localScale = Vector3.one * radius / 1.5f;
        }

        private void Land()
        {
            RingFx.Spawn(at, new Color(1f, 0.85f, 0.3f, 0.9f), 0.5f, radius * 1.6f, 0.4f);
            RingFx.Spawn(at, new Color(1f, 0.95f, 0.7f, 0.7f), 0.3f, radius, 0.3f, true);
            PopText.Spawn("ROAD ROLLER DA!", at + Vector2.up * 2.5f,
                new Color(1f, 0.85f, 0.3f), 9f, 1.2f, Vector3.up * 0.5f);
            Sfx.Play("boom", 1f, 0.8f);

            if (owner != null && owner.data.view.IsMine)
            {
                foreach (Player target in PlayerManager.instance.players)
                {
                    // Teammates and dead players are skipped, so only enemies take the hit.
                    if (target.teamID == owner.teamID || target.data.dead) continue;
                    // The reach is the radius plus 40% of the target's x scale, so larger players
                    // are caught from further out.
                    if (Vector2.Distance(target.transform.position, at) > radius + target.transform.localScale.x * 0.4f) continue;
                    // Base damage goes through StandStats.Damage for the owner and is applied as a
                    // downward vector.
                    target.data.healthHandler.CallTakeDamage(Vector2.down * StandStats.Damage(owner, damage), target.transform.position,
                        null, owner, true);
                    StandNet.SendStun(target, stun);
                }
            }
            Destroy(gameObject);
        }
    }
}
