/*
 * Short-lived visual effects. Each static Spawn builds a new GameObject with a SpriteRenderer and
 * its own effect component. That component's Update then recolors, and for RingFx also resizes,
 * the sprite as the elapsed fraction of its life grows. It destroys the object once that fraction
 * reaches one. RingFx grows or shrinks a circle sprite and can track a transform, while LineFx
 * stretches a sprite between two points and fades it.
 */
using Photon.Pun;
using UnityEngine;

namespace BizarreJoJoStands
{
    public class RingFx : MonoBehaviour
    {
        private SpriteRenderer sr;
        private float born, life, from, to;
        private Color color;
        private Transform follow;

        public static void Spawn(Vector3 pos, Color color, float fromRadius, float toRadius, float life,
            bool filled = false, Transform follow = null)
        {
            GameObject go = new GameObject("RingFx");
            go.transform.position = pos;
            RingFx r = go.AddComponent<RingFx>();
            r.sr = go.AddComponent<SpriteRenderer>();
            r.sr.sprite = filled ? StandSprites.Glow() : StandSprites.Ring();
            r.sr.sortingOrder = 55;
            r.born = Time.time;
            r.life = life;
            // The radii are stored doubled and used directly as localScale, so a toRadius of 6
            // ends at scale 12.
            r.from = fromRadius * 2f;
            r.to = toRadius * 2f;
            r.color = color;
            r.follow = follow;
            // Running Update once here sets scale and color on the spawn frame, so the object
            // never renders at default scale and untinted.
            r.Update();
        }

        private void Update()
        {
            float t = (Time.time - born) / life;
            if (t >= 1f) { Destroy(gameObject); return; }
            if (follow != null) transform.position = follow.position;
            // Ease-out curve 1-(1-t)². At t = 0.5 the size is already 75% of the way from `from`
            // to `to`, so the ring moves fast and then settles.
            transform.localScale = Vector3.one * Mathf.Lerp(from, to, 1f - (1f - t) * (1f - t));
            Color c = color;
            c.a *= 1f - t;
            sr.color = c;
        }
    }

    public class LineFx : MonoBehaviour
    {
        private SpriteRenderer sr;
        private Color color;
        private float born, life;

        public static void Spawn(Vector2 from, Vector2 to, Sprite sprite, Color color, float thickness, float life)
        {
            Vector2 d = to - from;
            GameObject go = new GameObject("LineFx");
            go.transform.position = from;
            // The sprite's local x axis is turned to point from `from` to `to`. The x scale
            // becomes the distance, clamped to at least 0.3 so a very short line stays visible.
            go.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
            go.transform.localScale = new Vector3(Mathf.Max(0.3f, d.magnitude), thickness, 1f);
            LineFx l = go.AddComponent<LineFx>();
            l.sr = go.AddComponent<SpriteRenderer>();
            l.sr.sprite = sprite;
            l.sr.sortingOrder = 44;
            l.color = color;
            l.born = Time.time;
            l.life = life;
            l.Update();
        }

        private void Update()
        {
            float t = (Time.time - born) / life;
            if (t >= 1f) { Destroy(gameObject); return; }
            Color c = color;
            // Alpha falls as 1-t², so it stays strong early. At t = 0.5 it is still 75% of the
            // given alpha.
            c.a *= 1f - t * t;
            sr.color = c;
        }
    }
}
