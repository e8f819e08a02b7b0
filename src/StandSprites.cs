/*
 * Builds Unity sprites by filling textures pixel by pixel from per-pixel color functions, and
 * keeps each finished sprite in a static cache so it is built once per key. Every public method
 * passes a fixed key and a builder to Cached. The builder calls Make, which runs its color lambda
 * over every pixel and wraps the texture in a sprite of a set height in world units. Humanoid
 * first tries a loaded image and otherwise rasterizes a silhouette mask from the InBody and InHead
 * shape tests, then colors it from the look's palette with a soft outline. The effect sprites are
 * each one closed-form shape built from the Ellipse and Capsule tests or plain distance math.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Procedural pixel-art sprites for stands without custom assets, plus the projectile
    /// and effect sprites used by the mod. Coordinates use a lower-left origin.
    /// </summary>
    public static class StandSprites
    {
        /// <summary>
        /// Shared across all calls and keyed by string. Humanoid keys are "stand_" plus the look's
        /// Key, so two looks with the same Key get the same sprite.
        /// </summary>
        private static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        /// <summary>
        /// Unity's overloaded equality treats a destroyed sprite as null, so a destroyed entry is
        /// rebuilt rather than returned. The assignment expression both stores the new sprite and
        /// yields it.
        /// </summary>
        private static Sprite Cached(string key, Func<Sprite> make) =>
            cache.TryGetValue(key, out var s) && s != null ? s : cache[key] = make();

        // Lower-left origin, so coordinates match the style guide directly.
        private static Sprite Make(int w, int h, float unitsTall, Vector2 pivot, Func<int, int, Color> pixel)
        {
            // No mipmap chain is requested, so the texture holds exactly w by h pixels.
            var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
            // Unity textures put pixel (0,0) at the bottom left, so the lambda's y grows upward.
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    tex.SetPixel(x, y, pixel(x, y));
            // SetPixel only changes the CPU copy; Apply uploads it, and without it the sprite
            // would not show the painted pixels.
            tex.Apply();
            // Pixels per unit is h / unitsTall, so the sprite is always unitsTall world units high
            // whatever its resolution. The pivot is in 0..1 fractions of the rect.
            return Sprite.Create(tex, new Rect(0, 0, w, h), pivot, h / unitsTall);
        }

        // ---------------------------------------------------------------
        // Humanoid (112x168 canvas)
        // ---------------------------------------------------------------

        // Body silhouette: head, neck, shoulders, torso, legs, arms and collar.
        private static bool InBody(int x, int y)
        {
            // The shapes form a union: the first test that matches returns true, so their order
            // does not change the mask.
            var p = new Vector2(x, y);
            // Head.
            if (Ellipse(p, new Vector2(60, 132), 13, 15)) return true;
            if (Capsule(p, new Vector2(56, 112), new Vector2(56, 118), 7)) return true; // neck
            // Hips.
            if (Capsule(p, new Vector2(38, 104), new Vector2(76, 104), 11)) return true;
            // Torso: chest down through the abdomen instead of stopping at the shoulder joint.
            if (y >= 52 && y <= 106 && Mathf.Abs(x - 56) <= Mathf.Lerp(13f, 24f, (y - 52) / 54f))
                return true;
            // Pelvis into thighs.
            if (y >= 8 && y < 52)
            {
                // t runs from 0 at row 8 to 1 at row 52. The band's centre slides from x 40 to 56
                // while its half-width grows from 3 to 13. For example, at row 30, t is 0.5, the
                // centre is 48 and the half-width is 8, so x from 40 to 56 is filled.
                float t = (y - 8) / 44f;
                if (Mathf.Abs(x - Mathf.Lerp(40, 56, t)) <= Mathf.Lerp(3f, 13f, t)) return true;
            }
            // Arms: the left hangs at the side, the right is bent with the fist raised.
            if (Capsule(p, new Vector2(36, 102), new Vector2(30, 74), 7)) return true; // left upper arm
            if (Ellipse(p, new Vector2(30, 70), 8, 8)) return true;                    // left fist
            if (Capsule(p, new Vector2(76, 102), new Vector2(88, 84), 7)) return true;  // right upper arm
            if (Capsule(p, new Vector2(88, 84), new Vector2(100, 96), 6)) return true;  // right forearm
            if (Ellipse(p, new Vector2(102, 98), 8, 8)) return true;                    // right fist
            // The collar is added to the mask here, so it gets body coverage and a glow even where
            // it extends past the arm and shoulder shapes.
            if (IsCollar(x, y)) return true;
            return false;
        }

        // Single eye on the front of the head.
        private static bool IsEye(int x, int y) =>
            Ellipse(new Vector2(x, y), new Vector2(67, 133), 3f, 1.6f);

        // Head styles chosen to echo the anime designs without trying to be portraits.
        private static bool InHead(HeadStyle style, int x, int y)
        {
            var p = new Vector2(x, y);
            // Any HeadStyle value without a case adds no head shape, leaving only the bare head
            // from InBody.
            switch (style)
            {
                case HeadStyle.Hair:
                    return Ellipse(p, new Vector2(56, 142), 15, 8)
                        || Capsule(p, new Vector2(50, 144), new Vector2(30, 136), 5)
                        || Capsule(p, new Vector2(48, 138), new Vector2(26, 124), 4)
                        || Capsule(p, new Vector2(48, 132), new Vector2(30, 112), 3);
                case HeadStyle.Helmet:
                    // Keeping rows at or above the ellipse centre (136) leaves only the upper
                    // half, a dome over the head.
                    return y >= 136 && Ellipse(p, new Vector2(59, 136), 15, 13);
                case HeadStyle.Ears:
                    return Capsule(p, new Vector2(52, 142), new Vector2(48, 156), 4)
                        || Capsule(p, new Vector2(66, 142), new Vector2(70, 156), 4)
                        || (y >= 140 && Ellipse(p, new Vector2(60, 140), 13, 7));
                case HeadStyle.Curls:
                    return Ellipse(p, new Vector2(64, 146), 4, 4)
                        || Ellipse(p, new Vector2(70, 142), 4, 4)
                        || Ellipse(p, new Vector2(73, 136), 3.5f, 3.5f)
                        || (y >= 142 && Ellipse(p, new Vector2(56, 140), 14, 8));
                case HeadStyle.Pompadour:
                    // Slanted across x 52-78 and y 144-150, all above the shoulder row.
                    return Ellipse(p, new Vector2(64, 148), 15, 7)
                        || Capsule(p, new Vector2(52, 144), new Vector2(78, 150), 5);
                case HeadStyle.Crest:
                    return Capsule(p, new Vector2(48, 146), new Vector2(70, 146), 3)
                        || Capsule(p, new Vector2(58, 146), new Vector2(60, 156), 3)
                        || Capsule(p, new Vector2(52, 146), new Vector2(48, 153), 2)
                        || Capsule(p, new Vector2(66, 146), new Vector2(70, 153), 2);
                case HeadStyle.Plume:
                    // Crown with a notch at the front, plus a plume hanging from the back.
                    return (y >= 128 && Ellipse(p, new Vector2(60, 134), 15, 16)
                            && !(x > 62 && y > 128 && y < 136))
                        || Capsule(p, new Vector2(54, 148), new Vector2(36, 156), 3)
                        || Capsule(p, new Vector2(36, 156), new Vector2(26, 142), 3);
                case HeadStyle.Bird:
                    // Beak pointing forward, two crest feathers swept back.
                    return Capsule(p, new Vector2(70, 132), new Vector2(84, 128), 3.5f)
                        || Capsule(p, new Vector2(84, 128), new Vector2(89, 126), 1.5f)
                        || Capsule(p, new Vector2(54, 144), new Vector2(42, 154), 3)
                        || Capsule(p, new Vector2(50, 140), new Vector2(36, 146), 3);
                default:
                    return false;
            }
        }

        // The collar, which is part of every look rather than one style's trim.
        private static bool IsCollar(int x, int y)
        {
            var p = new Vector2(x, y);
            // The first capsule runs across the neck base; the second slopes down toward the left
            // shoulder.
            return Capsule(p, new Vector2(46, 114), new Vector2(66, 114), 3)
                || Capsule(p, new Vector2(46, 114), new Vector2(24, 106), 3);
        }

        public static Sprite Humanoid(StandLook look) => Cached("stand_" + look.Key, () =>
        {
            // Original art where available, drawn 2.5 units tall with width following the
            // source aspect.
            var tex = CardArt.LoadTexture(look.Key + ".png", false);
            // A loaded image skips the procedural path entirely. It gets a centred pivot and a
            // pixels-per-unit that makes it 2.5 units tall.
            if (tex != null)
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height),
                    new Vector2(0.5f, 0.5f), tex.height / 2.5f);

            const int w = 112, h = 168;
            // The mask is computed once so NearMask can sample neighbours without rerunning every
            // shape test per neighbour.
            var mask = new bool[w, h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    mask[x, y] = InBody(x, y) || InHead(look.Head, x, y);

            // A height of 2.625 units gives 168 / 2.625 = 64 pixels per unit. The pivot sits at
            // pixel row 80 rather than the canvas middle at 84.
            return Make(w, h, 2.5f * 1.05f, new Vector2(0.5f, 80f / 168f), (x, y) =>
            {
                Color c;
                if (mask[x, y])
                {
                    // Diagonal shading; the eye, head style and collar get their own colors.
                    float shade = Mathf.Lerp(0.8f, 1.15f, x / (float)w * 0.5f + y / (float)h * 0.5f);
                    c = look.Body * shade;
                    // The order of checks sets priority: eye over head style over collar over
                    // plain body.
                    if (IsEye(x, y)) c = look.Eye;
                    else if (InHead(look.Head, x, y)) c = look.Accent * shade;
                    else if (IsCollar(x, y)) c = look.Detail;
                    c.a = 1f;
                }
                else if (NearMask(mask, x, y, w, h, 2))
                {
                    // Pixels outside the mask but within 2 pixels of it in any direction,
                    // including diagonals, form a half-transparent outline in the glow color.
                    c = look.Glow;
                    c.a = 0.55f;
                }
                else c = new Color(0, 0, 0, 0);
                // Fade out toward the feet.
                c.a *= Mathf.Clamp01((y - 8f) / 50f);
                return c;
            });
        });

        /// <summary>
        /// Scans the square window of side 2r+1 around (x,y) and skips neighbours outside the
        /// canvas. With r = 2 that is up to 25 lookups.
        /// </summary>
        private static bool NearMask(bool[,] mask, int x, int y, int w, int h, int r)
        {
            for (int dy = -r; dy <= r; dy++)
                for (int dx = -r; dx <= r; dx++)
                {
                    int nx = x + dx, ny = y + dy;
                    if (nx >= 0 && ny >= 0 && nx < w && ny < h && mask[nx, ny]) return true;
                }
            return false;
        }

        // ---------------------------------------------------------------
        // Effects
        // ---------------------------------------------------------------

        public static Sprite Fist() => Cached("fist", () => Make(32, 32, 0.7f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // Rounded square with knuckle creases.
            float d = Mathf.Max(0f, Mathf.Abs(x - 16f) - 8f);
            // d and e are how far the pixel lies outside an inner box spanning x 8–24 and y 10–22,
            // so r is its distance to that box. Solid fill within 5 gives rounded corners, and 5
            // to 7 is a half-transparent white rim.
            float e = Mathf.Max(0f, Mathf.Abs(y - 16f) - 6f);
            float r = Mathf.Sqrt(d * d + e * e);
            if (r <= 5f)
            {
                float shade = Mathf.Lerp(0.75f, 1f, x / 32f);
                // Only the right side (x above 20) gets the darkened creases, on the three rows
                // 12, 16 and 20.
                if (x > 20 && (y == 12 || y == 16 || y == 20)) shade *= 0.6f;
                return new Color(shade, shade, shade, 1f);
            }
            return r <= 7f ? new Color(1f, 1f, 1f, 0.5f) : new Color(0, 0, 0, 0);
        }));

        /// <summary>
        /// The pivot at x = 0 makes the blade extend from its placement point toward the tip.
        /// </summary>
        public static Sprite Rapier() => Cached("rapier", () => Make(64, 6, 0.15f, new Vector2(0f, 0.5f), (x, y) =>
        {
            // Blade tapering from hilt to tip.
            float w = Mathf.Lerp(2.5f, 0.5f, x / 64f);
            // This is soft coverage around the centre row 2.5. For example, at the hilt w is 2.5,
            // and row 0 gives 2.5 - 2.5 + 0.5 = 0.5 alpha; near the tip w is 0.5, so only rows 2
            // and 3 keep 0.5 alpha and the edge rows drop to zero.
            float a = Mathf.Clamp01(w - Mathf.Abs(y - 2.5f) + 0.5f);
            return new Color(0.92f, 0.95f, 1f, a);
        }));

        public static Sprite Ring() => Cached("ring", () => Make(256, 256, 1f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            float d = new Vector2(x - 128, y - 128).magnitude / 128f;
            // Alpha peaks at 0.93 of the radius and reaches zero 1/22 away. That leaves a band
            // from roughly 0.885 to 0.975 of the radius, about 113 to 125 pixels from the centre.
            float a = Mathf.Clamp01(1f - Mathf.Abs(d - 0.93f) * 22f);
            return new Color(1f, 1f, 1f, a);
        }));

        public static Sprite Glow() => Cached("glow", () => Make(64, 64, 1f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            float d = new Vector2(x - 32, y - 32).magnitude / 32f;
            float a = Mathf.Clamp01(1f - d);
            // Squaring the linear falloff gives a softer edge, for example 0.25 alpha at half the
            // radius.
            return new Color(1f, 1f, 1f, a * a);
        }));

        public static Sprite Knife() => Cached("knife", () =>
            Make(48, 12, 0.225f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // Handle (x<14), guard, blade tapering to a point.
            float cy = y - 5.5f;
            // The first 14 columns hold the handle, with columns 11–13 drawn wider as the guard.
            // All other handle pixels are transparent.
            if (x < 14)
            {
                if (Mathf.Abs(cy) <= 2f) return new Color(0.3f, 0.22f, 0.15f, 1f);
                if (x >= 11 && Mathf.Abs(cy) <= 5f) return new Color(0.75f, 0.65f, 0.3f, 1f);
                return new Color(0, 0, 0, 0);
            }
            // The blade's half-height narrows linearly from 4 pixels at column 14 to 0.3 at the
            // right edge, so it ends in a point.
            float half = Mathf.Lerp(4f, 0.3f, (x - 14f) / (48f - 14f));
            if (Mathf.Abs(cy) > half) return new Color(0, 0, 0, 0);
            // Rows above the centre line are lit fully and rows below are dimmed to 80%, giving
            // the blade a ridge.
            float shade = y > 5.5f ? 1f : 0.8f;
            return new Color(0.85f * shade, 0.88f * shade, 0.95f * shade, 1f);
        }));

        public static Sprite Emerald() => Cached("emerald", () => Make(24, 24, 0.45f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // This is a diamond distance, with x measured against 12 and y against 8. For example,
            // pixel (0,11) gives about 0.96 + 0.06 = 1.02 and is transparent.
            float d = Mathf.Abs(x - 11.5f) / 12f + Mathf.Abs(y - 11.5f) / 8f;
            if (d > 1f) return new Color(0, 0, 0, 0);
            float shade = x > 11 ? 1f : 0.75f;
            return d > 0.8f
                ? new Color(0.6f, 1f, 0.7f, 1f)
                : new Color(0.10f * shade, 0.85f * shade, 0.35f * shade, 1f);
        }));

        public static Sprite Ankh() => Cached("ankh", () => Make(32, 40, 0.9f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // Loop + arm + stem in gold, fading halo.
            bool loop = Mathf.Abs(new Vector2((x - 16f) / 7f, (y - 30f) / 8f).magnitude - 1f) < 0.35f;
            bool arm = Mathf.Abs(y - 20) <= 2.5f && Mathf.Abs(x - 16f) <= 11f;
            bool stem = Mathf.Abs(x - 16f) <= 3f && y >= 2 && y <= 20;
            if (loop || arm || stem)
                return Color.Lerp(new Color(1f, 0.95f, 0.5f), new Color(1f, 0.35f, 0.05f),
                    Mathf.Abs(x - 16f) / 12f);
            // The halo is brightest at (16,20) with 0.5 alpha and fades to zero 20 pixels away.
            float a = Mathf.Clamp01(1f - new Vector2(x - 16f, y - 20f).magnitude / 20f);
            return new Color(1f, 0.4f, 0.05f, a * 0.5f);
        }));

        public static Sprite Bomb() => Cached("bomb", () => Make(24, 28, 0.6f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            var p = new Vector2(x, y);
            // Fuse, round body and two eyes.
            if (Capsule(p, new Vector2(14, 20), new Vector2(17, 25), 1.2f))
                return new Color(1f, 0.85f, 0.3f, 1f);
            float d = (p - new Vector2(11.5f, 11f)).magnitude;
            if (d > 10f) return new Color(0, 0, 0, 0);
            if (Ellipse(p, new Vector2(8, 12), 2f, 2.4f) || Ellipse(p, new Vector2(15, 12), 2f, 2.4f))
                return new Color(0.25f, 0.05f, 0.2f, 1f);
            // Pixels between 8.5 and 10 from the centre form a darker rim around the pink body.
            return d > 8.5f
                ? new Color(0.5f, 0.1f, 0.35f, 1f)
                : new Color(1f, 0.5f, 0.8f, 1f);
        }));

        public static Sprite Zipper() => Cached("zipper", () => Make(64, 12, 0.1875f, new Vector2(0f, 0.5f), (x, y) =>
        {
            // Teeth alternating either side of a centre line.
            bool hi = (x / 4) % 2 == 0;
            bool inside = hi ? (y >= 6 && y <= 10) : (y >= 2 && y <= 6);
            // Only row 6 lies within 0.6 of the centre, so the dark line is one pixel high and is
            // drawn over the teeth.
            if (Mathf.Abs(y - 6) <= 0.6f) return new Color(0.2f, 0.2f, 0.3f, 1f);
            return inside ? new Color(0.95f, 0.85f, 0.4f, 1f) : new Color(0, 0, 0, 0);
        }));

        public static Sprite Nail() => Cached("nail", () => Make(24, 24, 0.45f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            var c = new Vector2(x - 11.5f, y - 11.5f);
            float a = c.magnitude / 12f;
            if (a > 1f) return new Color(0, 0, 0, 0);
            float ang = Mathf.Atan2(c.y, c.x);
            // Pink star-shaped core inside a swirled metal disc.
            float jag = 0.35f + 0.18f * Mathf.Cos(ang * 5f);
            if (a < jag) return new Color(1f, 0.5f, 0.8f, 1f);
            // Adding distance to the angle term twists the light bands into a spiral.
            float shade = 0.7f + 0.3f * Mathf.Sin(ang * 3f + a * 6f);
            return new Color(0.75f * shade, 0.75f * shade, 0.82f * shade, 1f);
        }));

        public static Sprite Bearing() => Cached("bearing", () => Make(16, 16, 0.3f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // Steel ball with a dark rim and a highlight toward the upper left.
            var c = new Vector2(x - 7.5f, y - 7.5f);
            if (c.magnitude > 8f) return new Color(0, 0, 0, 0);
            // The light source sits 2.5 pixels left of and above the centre (upper left with y
            // up). Brightness falls off over 10 pixels from there.
            float light = Mathf.Clamp01(1f - (c - new Vector2(-2.5f, 2.5f)).magnitude / 10f);
            float v = Mathf.Lerp(0.45f, 1f, light);
            return c.magnitude > 6.8f
                ? new Color(0.2f, 0.2f, 0.25f, 1f)
                : new Color(v, v, v * 1.05f, 1f);
        }));

        public static Sprite Tank() => Cached("tank", () => Make(40, 32, 0.72f, new Vector2(0.5f, 0.4f), (x, y) =>
        {
            // Tracks below a rounded pink body with two eyes on a pale face.
            var p = new Vector2(x, y);
            // Rows 0–8 with x from 2 to 37 are tracks, in links four columns wide that alternate
            // between two greys.
            if (y < 9 && Mathf.Abs(x - 19.5f) < 18)
            {
                // Track links, darker courses for depth.
                return (x / 4) % 2 != 0
                    ? new Color(0.4f, 0.4f, 0.45f, 1f)
                    : new Color(0.25f, 0.25f, 0.3f, 1f);
            }
            // The ellipse is centred on the track top at row 9 and cut at that row, so the body is
            // a dome rising to about row 29.
            if (y >= 9 && Ellipse(p, new Vector2(19.5f, 9), 16f, 20f))
            {
                // Eyes are checked before the face, and the face before the body, so each sits on
                // top of the next.
                if (Ellipse(p, new Vector2(15, 18), 2.5f, 3) || Ellipse(p, new Vector2(24, 18), 2.5f, 3))
                    return new Color(0.2f, 0.05f, 0.15f, 1f);
                if (Ellipse(p, new Vector2(19.5f, 18), 8f, 7f)) return new Color(0.95f, 0.95f, 0.95f, 1f);
                return y <= 22 ? new Color(0.9f, 0.45f, 0.7f, 1f) : new Color(1f, 0.65f, 0.85f, 1f);
            }
            return new Color(0, 0, 0, 0);
        }));

        /// <summary>
        /// A parameterless overload next to the four-argument Capsule shape test. Calls inside the
        /// lambda pick the test by argument count.
        /// </summary>
        public static Sprite Capsule() => Cached("capsule", () => Make(28, 14, 0.25f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            var p = new Vector2(x, y);
            // Rounded capsule with a divider.
            if (!Capsule(p, new Vector2(7f, 6.5f), new Vector2(20f, 6.5f), 6f)) return new Color(0, 0, 0, 0);
            // The outer radius is 6 and the inner 4.8, so pixels in between form an outline about
            // 1.2 pixels thick.
            if (!Capsule(p, new Vector2(7f, 6.5f), new Vector2(20f, 6.5f), 4.8f)) return new Color(0.15f, 0.08f, 0.2f, 1f); // outline
            return x >= 14
                ? new Color(0.55f, 0.90f, 0.25f, 1f)                    // green half
                : new Color(0.60f, 0.35f, 0.85f, 1f);                   // purple half
        }));

        public static Sprite Page() => Cached("page", () => Make(18, 24, 0.5f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // The outermost row and column on every side form a one-pixel border.
            if (x == 0 || x == 17 || y == 0 || y == 23) return new Color(0.4f, 0.35f, 0.3f, 1f);
            // Ruled lines.
            if (x > 2 && x < 15 && y > 3 && y < 21 && y % 4 == 0)
                return new Color(0.45f, 0.42f, 0.38f, 1f);
            return new Color(0.98f, 0.96f, 0.90f, 1f);
        }));

        public static Sprite RoadRoller() => Cached("roadroller", () => Make(96, 64, 2f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            // Wheels with hubs.
            var p = new Vector2(x, y);
            // Wheels are tested first so they cover the body's lower edge. Pixels 11–15 from each
            // hub centre form the dark tyre, and those within 11 form the lighter hub.
            if (Ellipse(p, new Vector2(24, 16), 15, 15))
            {
                if (!Ellipse(p, new Vector2(24, 16), 11, 11)) return new Color(0.10f, 0.10f, 0.12f, 1f);
                return new Color(0.30f, 0.30f, 0.32f, 1f);
            }
            if (Ellipse(p, new Vector2(72, 16), 15, 15))
            {
                if (!Ellipse(p, new Vector2(72, 16), 11, 11)) return new Color(0.10f, 0.10f, 0.12f, 1f);
                return new Color(0.30f, 0.30f, 0.32f, 1f);
            }
            // Yellow body with a dark border.
            if (y >= 14 && y <= 44 && x >= 8 && x <= 88)
            {
                // The body's outer 3 pixels on the sides and top 4 rows draw as the dark border.
                return (y <= 40 && x >= 11 && x <= 85)
                    ? new Color(0.98f, 0.8f, 0.15f, 1f)
                    : new Color(0.35f, 0.25f, 0.05f, 1f);
            }
            // Cab on top, bordered the same way.
            if (y > 44 && y <= 60 && x >= 30 && x <= 66)
            {
                // Inside the cab border, the light blue window fills x 39–57 and rows 49–57. The
                // rest of the interior stays yellow.
                return (y <= 57 && x >= 33 && x <= 63)
                    ? ((y <= 48 || x <= 38 || x >= 58) ? new Color(0.98f, 0.8f, 0.15f, 1f) : new Color(0.6f, 0.8f, 0.95f, 1f)) // windshield + visor
                    : new Color(0.35f, 0.25f, 0.05f, 1f);
            }
            return new Color(0, 0, 0, 0);
        }));

        public static Sprite Bubble() => Cached("bubble", () =>
            Make(48, 48, 1f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            float d = new Vector2(x - 23.5f, y - 23.5f).magnitude / 24f;
            if (d > 1f) return new Color(0, 0, 0, 0);
            // Edge ramps from 0 at 0.75 of the radius to 1 at the rim, so alpha rises from 0.12
            // inside to 0.82 at the outline.
            float edge = Mathf.Clamp01((d - 0.75f) * 4f);
            // Catch-light near the upper left.
            return new Vector2(x - 16, y - 32).magnitude < 5f
                ? new Color(1f, 1f, 1f, 0.9f)
                : new Color(0.8f, 0.92f, 1f, 0.12f + edge * 0.7f);
        }));

        public static Sprite Disc() => Cached("disc", () =>
            Make(32, 32, 0.6f, new Vector2(0.5f, 0.5f), (x, y) =>
        {
            var c = new Vector2(x - 15.5f, y - 15.5f);
            float r = c.magnitude / 16f;
            // A hole of about 2.4 pixels radius is left transparent in the middle.
            if (r > 1f || r < 0.15f) return new Color(0, 0, 0, 0);
            if (r > 0.93f) return new Color(0.3f, 0.3f, 0.35f, 1f); // rim
            // Hue comes from the angle as a fraction of a turn plus 0.3 times the radius, so
            // colors swirl outward. Repeat wraps the sum back into 0..1 for HSVToRGB.
            var hue = Color.HSVToRGB(Mathf.Repeat(Mathf.Atan2(c.y, c.x) / (Mathf.PI * 2) + r * 0.3f, 1f), 0.35f, 1f);
            return Color.Lerp(new Color(0.85f, 0.87f, 0.92f), hue, 0.45f);
        }));

        public static Sprite Line() => Cached("line", () => Make(32, 8, 0.25f, new Vector2(0f, 0.5f), (x, y) =>
        {
            // Alpha is 1 near the centre row 3.5 and falls to 0.125 at rows 0 and 7. The left-edge
            // pivot lets the line start at its placement point.
            return new Color(1f, 1f, 1f, Mathf.Clamp01(1f - Mathf.Abs(y - 3.5f) / 4f));
        }));

        public static Sprite White() => Cached("white", () => Make(4, 4, 1f, new Vector2(0.5f, 0.5f), (x, y) => Color.white));

        // -------- shape helpers --------

        private static bool Ellipse(Vector2 p, Vector2 c, float rx, float ry)
        {
            // Points exactly on the boundary count as inside, since the test uses <= 1.
            float dx = (p.x - c.x) / rx, dy = (p.y - c.y) / ry;
            return dx * dx + dy * dy <= 1f;
        }

        private static bool Capsule(Vector2 p, Vector2 a, Vector2 b, float r)
        {
            var ab = b - a;
            // t is the projection of p onto segment ab, clamped to 0..1 so it gives the nearest
            // point on the segment. The Max guard turns a zero-length segment into a plain circle
            // instead of dividing by zero.
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / Mathf.Max(0.0001f, ab.sqrMagnitude));
            // Comparing squared distances avoids a square root per pixel.
            return (p - (a + ab * t)).sqrMagnitude <= r * r;
        }
    }
}
