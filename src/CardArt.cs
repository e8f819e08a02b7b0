/*
 * Turns PNG files in the plugin assembly's folder into card art. LoadTexture reads a file into a
 * texture, and Get wraps that texture in a stretched UI Image under one hidden holder that
 * persists across scenes, caching the result per file name. Stat and Percent build the stat lines
 * shown on cards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnboundLib.Cards;

namespace BizarreJoJoStands
{
    // Builds card art objects from PNG files shipped beside the plugin DLL.
    public static class CardArt
    {
        /// <summary>
        /// Created on the first successful Get. It is inactive so the template art never renders on
        /// its own, and it is kept across scene loads.
        /// </summary>
        private static GameObject holder;
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

        public static GameObject Get(string fileName)
        {
            // The != null test catches cached objects that Unity has destroyed, so they get
            // rebuilt.
            if (templates.TryGetValue(fileName, out GameObject cached) && cached != null) return cached;
            var tex = LoadTexture(fileName);
            // A failed load is not cached, so a later call tries the file again.
            if (tex == null) return null;
            if (holder == null)
            {
                holder = new GameObject("JoJoCardArtHolder");
                holder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(holder);
            }
            var go = new GameObject("CardArt_" + fileName, typeof(RectTransform));
            go.transform.SetParent(holder.transform, false);
            var rt = (RectTransform)go.transform;
            // Anchors at both corners with zero offsets make the art fill whatever parent it is
            // placed in.
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero; rt.offsetMax = Vector2.zero;
            var image = go.AddComponent<Image>();
            image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            image.preserveAspect = true;
            image.raycastTarget = false;
            templates[fileName] = go;
            return go;
        }

        public static Texture2D LoadTexture(string fileName, bool warnIfMissing = true)
        {
            // Card art files are looked up next to the DLL.
            try
            {
                var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var path = Path.Combine(dir, fileName);
                if (File.Exists(path))
                {
                    // The 2x2 size is a placeholder; LoadImage resizes the texture to the file's
                    // own dimensions.
                    var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    tex.filterMode = FilterMode.Bilinear;
                    if (ImageConversion.LoadImage(tex, File.ReadAllBytes(path))) return tex;
                }
                if (warnIfMissing) Debug.LogWarning("[JoJo] " + fileName + " not found or unreadable at: " + path);
            }
            catch (Exception e) { Debug.LogWarning("[JoJo] failed to load " + fileName + ": " + e.Message); }
            return null;
        }

        public static CardInfoStat Stat(bool positive, string name, string amount) =>
            new CardInfoStat { positive = positive, stat = name, amount = amount,
                simepleAmount = CardInfoStat.SimpleAmount.notAssigned };

        /// <summary>
        /// Example: 1.2 gives (0.2 × 100) rounded, so "+20%", and 1.1 gives "+10%".
        /// </summary>
        public static string Percent(float multiplier) =>
            "+" + Mathf.RoundToInt((multiplier - 1f) * 100f) + "%";
    }
}
