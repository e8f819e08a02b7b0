// Stand-in for Unity's drawing and sound types. Drawing is data only: nothing is rendered.
// Textures keep their pixels, LoadImage reads a PNG's size, and PlayOneShot records what played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Point, Bilinear }
    public enum RenderMode { ScreenSpaceOverlay }

    public class Texture2D : Object
    {
        private Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public void Apply() { }
    }

    public static class ImageConversion
    {
        /// <summary>Sizes the texture from a PNG's header; false for anything that isn't a PNG.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Only the width and height are read and the pixels stay as they were, while Unity
            // decodes the whole image into the texture and also accepts JPG data, which gives
            // false here.
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < signature.Length; i++)
                if (data[i] != signature[i]) return false;
            int w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            int h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            if (w <= 0 || h <= 0) return false;
            tex.Resize(w, h);
            return true;
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect, pivot and pixels-per-unit are dropped in this stub, while a Unity sprite keeps
        /// them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { name = texture.name };
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer { }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        internal float[] data;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, data = new float[lengthSamples * channels] };

        public bool SetData(float[] samples, int offsetSamples)
        {
            Array.Copy(samples, 0, data, offsetSamples, Math.Min(samples.Length, data.Length - offsetSamples));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Every clip played so far, with its volume: the host's ears.</summary>
        public static readonly List<(AudioClip clip, float volume)> Played = new List<(AudioClip, float)>();
        public bool playOnAwake = true;
        public float spatialBlend;
        public float pitch = 1f;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Played.Add((clip, volumeScale));
    }
}
