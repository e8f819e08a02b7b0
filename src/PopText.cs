/*
 * Floating world-space text that pops in, drifts and fades. Spawn builds a GameObject with a
 * styled TextMeshPro and a PopText, and stores the start time, lifetime, drift and base colour on
 * it. Update then moves, scales and fades the text every frame until the object destroys itself.
 */
using System;
using UnityEngine;
using TMPro;

namespace BizarreJoJoStands
{
    /// <summary>World-space banner text that pops in, drifts and fades out.</summary>
    public class PopText : MonoBehaviour
    {
        private TextMeshPro text;
        private float born;
        private float life;
        private Vector3 drift;
        private Color color;

        public static void Spawn(string s, Vector3 pos, Color color, float size, float life, Vector3 drift)
        {
            try
            {
                GameObject go = new GameObject("PopText");
                go.transform.position = pos;
                go.transform.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-12f, 12f));
                TextMeshPro tmp = go.AddComponent<TextMeshPro>();
                tmp.text = s;
                tmp.fontSize = size;
                tmp.fontStyle = FontStyles.Bold | FontStyles.Italic;
                tmp.alignment = TextAlignmentOptions.Center;
                tmp.enableWordWrapping = false;
                tmp.color = color;
                tmp.outlineWidth = 0.25f;
                tmp.outlineColor = new Color32(20, 10, 40, 255);
                MeshRenderer mr = go.GetComponent<MeshRenderer>();
                if (mr != null) mr.sortingOrder = 60;
                PopText pop = go.AddComponent<PopText>();
                pop.text = tmp;
                pop.born = Time.time;
                pop.life = life;
                pop.drift = drift;
                pop.color = color;
            }
            catch (Exception e)
            {
                // Any failure while building the text is logged and swallowed, so callers never
                // see an exception from Spawn.
                Debug.Log("[JoJo] could not show text: " + e.Message);
            }
        }

        private void Update()
        {
            float u = (Time.time - born) / life;
            if (u >= 1f) { Destroy(gameObject); return; }
            transform.position += drift * Time.deltaTime;
            // The text shrinks from 1.6 to 1 over the first 15% of its life, then holds. For
            // example, at u = 0.075 the scale is 1.3.
            transform.localScale = Vector3.one * (u < 0.15f ? Mathf.Lerp(1.6f, 1f, u / 0.15f) : 1f);
            Color c = color;
            // Alpha stays at 1 until u = 0.6, then falls linearly to 0 at u = 1. At u = 0.8 it is
            // 0.5.
            c.a = u < 0.6f ? 1f : 1f - (u - 0.6f) / 0.4f;
            text.color = c;
        }
    }
}
