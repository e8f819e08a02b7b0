/*
 * Spawns a short column of lettering sprites next to a point and animates each one on its own.
 * Burst loads the sprite once, then creates one object per glyph with a staggered start, side
 * offset and height. Each object's Update then pops, drifts and fades it, and destroys it 1.6
 * seconds after its own delay.
 */
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Menacing 「ゴゴゴ」 lettering that pops up beside a Stand user, drifts upwards and fades.
    /// </summary>
    public class MenacingFx : MonoBehaviour
    {
        private static Sprite sprite;
        /// <summary>
        /// Set before the load is tried, so a missing texture is tried only once; sprite then stays
        /// null and later calls to Burst return early.
        /// </summary>
        private static bool loaded;

        private SpriteRenderer sr;
        private float born;
        private float delay;
        private Vector3 drift;
        private float life = 1.6f;

        public static void Burst(Vector3 near, int count)
        {
            if (StandConfig.Menacing == null || !StandConfig.Menacing.Value)
            {
                return;
            }
            if (!loaded)
            {
                loaded = true;
                Texture2D gogogo = CardArt.LoadTexture("menacing.png", false);
                if (gogogo != null)
                {
                    // Height/0.9 pixels per unit makes the sprite 0.9 world units tall at any
                    // resolution: a 180-pixel texture gives 200 pixels per unit.
                    sprite = Sprite.Create(gogogo, new Rect(0, 0, gogogo.width, gogogo.height),
                        new Vector2(0.5f, 0.5f), gogogo.height / 0.9f); // ~type size in world units
                }
            }
            if (sprite == null)
            {
                return;
            }
            float side = Random.value < 0.5f ? -1f : 1f;
            for (int i = 0; i < count; i++)
            {
                GameObject bag = new GameObject("Menacing");
                bag.transform.position = near + new Vector3(side * (1.4f + i * 0.35f), 0.4f + i * 0.75f, 0f);
                bag.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(-14f, 14f));
                MenacingFx fx = bag.AddComponent<MenacingFx>();
                fx.sr = bag.AddComponent<SpriteRenderer>();
                fx.sr.sprite = sprite;
                fx.sr.sortingOrder = 30;
                // Invisible during the start delay, because Update leaves the colour alone while t
                // is negative.
                fx.sr.color = new Color(1f, 1f, 1f, 0f);
                fx.born = Time.time;
                fx.delay = i * 0.18f;
                fx.drift = new Vector3(side * 0.25f, 0.6f, 0f);
            }
        }

        private void Update()
        {
            float t = (Time.time - born - delay) / life;
            if (t >= 1f)
            {
                Destroy(gameObject);
                return;
            }
            if (t < 0f)
            {
                return; // waiting its turn
            }
            transform.position += drift * Time.deltaTime;
            float punch = t < 0.12f ? Mathf.Lerp(1.5f, 1f, t / 0.12f) : 1f + Mathf.Sin(t * 30f) * 0.03f;
            transform.localScale = Vector3.one * punch;
            // Alpha holds at 0.9 until 70% of life, then falls linearly to 0: at t = 0.85 it is
            // 0.45.
            sr.color = new Color(1f, 1f, 1f, t < 0.7f ? 0.9f : 0.9f * (1f - (t - 0.7f) / 0.3f));
        }
    }
}
