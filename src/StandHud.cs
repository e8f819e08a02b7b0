/*
 * Keeps one screen-overlay canvas that persists across scene loads and shows two things: a
 * one-time control hint for each stand title, and a bottom-right panel of ability cooldown tiles
 * for each living stand this client owns. Get builds the canvas on first use. ShowHint builds a
 * hint that Update fades out and removes after seven unscaled seconds. Update rescans the stands
 * four times a second to add or drop rows, and refreshes every row's tiles each frame. Panel and
 * Text build every UI element.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnboundLib;

namespace BizarreJoJoStands
{
    public class StandHud : MonoBehaviour
    {
        private static StandHud instance;

        /// <summary>
        /// Calls Get and discards the result, so the HUD exists and its Update runs before any hint
        /// is shown.
        /// </summary>
        public static void Ensure()
        {
            Get();
        }

        private static StandHud Get()
        {
            // A destroyed instance compares equal to null under Unity's object equality, so in
            // that case a new HUD is built.
            if (instance != null) return instance;
            var go = new GameObject("JoJoHud");
            // Scene loads leave the HUD and its rows in place.
            DontDestroyOnLoad(go);
            instance = go.AddComponent<StandHud>();
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 60;
            var scaler = go.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // Scales against 1920x1080, weighting width and height equally, so the pixel positions
            // used below hold at any screen size.
            scaler.matchWidthOrHeight = 0.5f;
            instance.canvas = go.transform as RectTransform;
            return instance;
        }

        /// <summary>
        /// One row per tracked stand. Rescan adds and removes entries, and Update refreshes them.
        /// </summary>
        private readonly Dictionary<Stand, Row> rows = new Dictionary<Stand, Row>();
        private RectTransform canvas;
        private float nextScan;
        private GameObject hint;
        private CanvasGroup hintGroup;
        private float hintUntil;
        /// <summary>
        /// This set is static, so each card title gets its hint at most once while the mod is
        /// loaded, even if the HUD object is rebuilt.
        /// </summary>
        private static readonly HashSet<string> hinted = new HashSet<string>();
        /// <summary>
        /// The horizontal spacing between tile centres. A row is max(3, ability count) steps wide,
        /// so a stand with two abilities still gets a 330-wide row.
        /// </summary>
        private const float TileStep = 110f;

        public static void ShowHint(Stand s)
        {
            try
            {
                if (StandConfig.Hints == null || !StandConfig.Hints.Value) return;
                if (s == null || hinted.Contains(s.CardTitle)) return;
                // The title is recorded before the hint is built, so if building throws, that
                // title is not retried.
                hinted.Add(s.CardTitle);
                Get().BuildHint(s);
                Sfx.Play("awaken", 0.9f, 1f);
            }
            catch (Exception e)
            {
                Debug.Log("[JoJo] no hint: " + e.Message);
            }
        }

        private void BuildHint(Stand s)
        {
            // Only one hint exists at a time, and a new one replaces the old.
            if (hint != null) Destroy(hint);
            hint = Panel(canvas, "Hint", new Vector2(0.5f, 0f), new Vector2(0f, 170f), new Vector2(1100f, 150f), new Color(0.05f, 0.03f, 0.10f, 0.78f));
            hintGroup = hint.AddComponent<CanvasGroup>();
            var gold = Color.Lerp(s.Look.Glow, Color.white, 0.2f);
            Text(hint.transform, "STAND: " + s.CardTitle.ToUpper(), 40f, gold, Mid, new Vector2(0f, 32f), new Vector2(1060f, 60f)).fontStyle = FontStyles.Bold | FontStyles.Italic;
            string line = "<color=#ffe08a>Block</color>  " + s.BlockName;
            for (int k = 0; k < s.AbilityCount; k++)
                line += "     <color=#ffe08a>" + StandConfig.KeyLabel(k) + "</color>  " + s.AbilityName(k);
            // Gun-holstering stands also list Fire as Punch and the gun key. The key falls back to
            // "C" when the GunKey setting is not bound.
            if (s.HolstersGun)
                line += "     <color=#ffe08a>Fire</color>  Punch     <color=#ffe08a>" + (StandConfig.GunKey != null ? StandConfig.GunKey.Value.ToString() : "C") + "</color>  Gun";
            var t = Text(hint.transform, line, 24f, Color.white, Mid, new Vector2(0f, -28f), new Vector2(1060f, 60f));
            // The line auto-sizes between 14 and 24 so that many abilities still fit the 1060-wide
            // box.
            t.enableAutoSizing = true;
            t.fontSizeMin = 14f;
            t.fontSizeMax = 24f;
            // Unscaled time keeps the countdown running while the game is paused or slowed.
            hintUntil = Time.unscaledTime + 7f;
        }

        private void Update()
        {
            if (hint != null)
            {
                float left = hintUntil - Time.unscaledTime;
                // The hint stays fully opaque until its last 0.8 s. For example, with 0.4 s left
                // the alpha is 0.5.
                hintGroup.alpha = Mathf.Clamp01(left / 0.8f);
                if (left <= 0f) { Destroy(hint); hint = null; }
            }
            bool on = StandConfig.Hud != null && StandConfig.Hud.Value;
            if (Time.unscaledTime >= nextScan)
            {
                // FindObjectsOfType is costly, so the scan runs at most every 0.25 s, while tiles
                // still refresh every frame.
                nextScan = Time.unscaledTime + 0.25f;
                Rescan(on);
            }
            foreach (var kv in rows) Refresh(kv.Key, kv.Value);
        }

        private void Rescan(bool on)
        {
            // When the HUD setting is off, wanted stays empty and every existing row is dropped.
            var wanted = new List<Stand>();
            if (on && PlayerManager.instance != null)
            {
                foreach (var s in UnityEngine.Object.FindObjectsOfType<Stand>())
                {
                    if (s == null || s.Owner == null) continue;
                    // Only stands whose owner is controlled by this client and still alive get a
                    // row.
                    if (!s.Owner.data.view.IsMine || s.Owner.data.dead) continue;
                    wanted.Add(s);
                }
            }
            // Removals are collected first because removing from a dictionary while enumerating it
            // throws.
            var drop = new List<Stand>();
            foreach (var kv in rows)
                if (!wanted.Contains(kv.Key)) drop.Add(kv.Key);
            foreach (var s in drop)
            {
                if (rows[s].go != null) Destroy(rows[s].go);
                rows.Remove(s);
            }
            // New rows are built only for the first four stands in find order.
            for (int i = 0; i < wanted.Count && i < 4; i++)
                if (!rows.ContainsKey(wanted[i])) rows[wanted[i]] = BuildRow(wanted[i]);

            // Rows stack upward from the corner in dictionary order, 175 apart: the first at y 30,
            // the second at 205.
            int n = 0;
            foreach (var kv in rows)
            {
                if (kv.Value.go == null) continue;
                ((RectTransform)kv.Value.go.transform).anchoredPosition = new Vector2(-30f, 30f + n++ * 175f);
            }
            foreach (var kv in rows)
            {
                if (kv.Value.go == null || kv.Key == null) continue;
                string g = GradeLine(kv.Key.Owner);
                // The grade line is rebuilt every scan, but the text is assigned only when it
                // differs from the cached gradeText.
                if (g == kv.Value.gradeText) continue;
                kv.Value.gradeText = g;
                kv.Value.grades.text = g;
            }
        }

        /// <summary>
        /// The row is anchored and pivoted at its bottom-right corner, so the (-30, y) position
        /// from Rescan insets it from the screen corner. Tile centres run left to right at 55, 165,
        /// 275 and so on.
        /// </summary>
        private Row BuildRow(Stand s)
        {
            var r = new Row();
            r.go = new GameObject("StandRow", typeof(RectTransform));
            var rt = (RectTransform)r.go.transform;
            rt.SetParent(canvas, false);
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(1f, 0f);
            float width = Mathf.Max(3, s.AbilityCount) * TileStep;
            rt.sizeDelta = new Vector2(width, 165f);
            var gold = Color.Lerp(s.Look.Glow, Color.white, 0.2f);
            // Centred at width/2 with a full-width box, the title spans the row and is
            // right-aligned within it.
            r.title = Text(rt, s.CardTitle, 20f, gold, Vector2.zero, new Vector2(width / 2f, 147f), new Vector2(width, 30f));
            r.title.alignment = TextAlignmentOptions.Right;
            r.title.fontStyle = FontStyles.Bold | FontStyles.Italic;
            r.grades = Text(rt, "", 15f, new Color(0.85f, 0.85f, 0.90f), Vector2.zero, new Vector2(width / 2f, 121f), new Vector2(width, 24f));
            r.grades.alignment = TextAlignmentOptions.Right;
            r.tiles = new Tile[s.AbilityCount];
            for (int i = 0; i < s.AbilityCount; i++)
            {
                var tile = new Tile();
                float cx = 55f + i * TileStep;
                var border = Panel(rt, "Tile", Vector2.zero, new Vector2(cx, 70f), new Vector2(68f, 68f), gold);
                ((RectTransform)border.transform).pivot = new Vector2(0.5f, 0.5f);
                tile.border = border.GetComponent<Image>();
                // The 60-square inner panel sits inside the 68-square gold border, leaving a
                // 4-unit frame visible.
                Panel(border.transform, "Inner", Mid, Vector2.zero, new Vector2(60f, 60f), new Color(0.06f, 0.04f, 0.12f, 0.9f));
                var sweep = Panel(border.transform, "Sweep", Mid, Vector2.zero, new Vector2(60f, 60f), new Color(0f, 0f, 0f, 0.65f));
                tile.sweep = sweep.GetComponent<Image>();
                // This is a radial fill from the top, running counterclockwise. Refresh sets its
                // amount from CooldownFraction, so the dark overlay shrinks as the cooldown runs.
                tile.sweep.type = Image.Type.Filled;
                tile.sweep.fillMethod = Image.FillMethod.Radial360;
                tile.sweep.fillOrigin = (int)Image.Origin360.Top;
                tile.sweep.fillClockwise = false;
                tile.key = Text(border.transform, StandConfig.KeyLabel(i), 30f, Color.white, Mid, Vector2.zero, new Vector2(60f, 60f));
                tile.key.fontStyle = FontStyles.Bold;
                tile.time = Text(border.transform, "", 22f, new Color(1f, 0.9f, 0.6f), Mid, Vector2.zero, new Vector2(60f, 60f));
                // The ability name is parented to the row rather than the tile and sits below it.
                // It wraps in a 104-wide box and ends in an ellipsis if too long.
                tile.name = Text(rt, s.AbilityName(i), 15f, new Color(0.9f, 0.9f, 0.95f), Vector2.zero, new Vector2(cx, 14f), new Vector2(104f, 40f));
                tile.name.enableAutoSizing = false;
                tile.name.enableWordWrapping = true;
                tile.name.overflowMode = TextOverflowModes.Ellipsis;
                tile.name.alignment = TextAlignmentOptions.Top;
                r.tiles[i] = tile;
            }
            return r;
        }

        private void Refresh(Stand s, Row r)
        {
            if (s == null || r.go == null) return;
            // The loop is bounded by both the tile count and the stand's current ability count, so
            // a change in count never indexes past either.
            for (int i = 0; i < r.tiles.Length && i < s.AbilityCount; i++)
            {
                var tile = r.tiles[i];
                float left = s.CooldownLeft(i);
                bool ready = left <= 0f;
                tile.sweep.fillAmount = s.CooldownFraction(i);
                // A ready key is large and centred. While cooling, it shrinks and moves to the
                // top-left corner, leaving the centre for the seconds count.
                tile.key.fontSize = ready ? 30f : 16f;
                tile.key.rectTransform.anchoredPosition = ready ? Vector2.zero : new Vector2(-18f, 18f);
                // Seconds round up: 2.1 left shows "3", and 0.2 shows "1".
                tile.time.text = ready ? "" : Mathf.CeilToInt(left).ToString();
                var c = tile.border.color;
                // The border is dimmed to 0.35 alpha while cooling and kept at 0.95 when ready.
                c.a = ready ? 0.95f : 0.35f;
                tile.border.color = c;
            }
        }

        private class Tile
        {
            public Image border;
            public Image sweep;
            public TextMeshProUGUI key;
            public TextMeshProUGUI time;
            public TextMeshProUGUI name;
        }

        private class Row
        {
            public GameObject go;
            public TextMeshProUGUI title;
            public TextMeshProUGUI grades;
            /// <summary>
            /// Caches the last grade text so Rescan can skip identical updates.
            /// </summary>
            public string gradeText;
            public Tile[] tiles;
        }

        /// <summary>
        /// Each index here also picks the stat title from StandStats.Titles.
        /// </summary>
        private static readonly string[] GradeLabels = { "PWR", "SPD", "RNG", "DUR", "PRC" };
        /// <summary>
        /// Indexed by the grade value rather than the stat, so Grade must return 0 to 4.
        /// </summary>
        private static readonly string[] GradeColors = { "#8a86a0", "#b4d2ff", "#8ef0a8", "#ffcf5a", "#ff6a8a" };

        private static string GradeLine(Player p)
        {
            string s = "";
            for (int i = 0; i < GradeLabels.Length; i++)
            {
                int g = StandStats.Grade(p, StandStats.Titles[i]);
                if (i > 0) s += "   ";
                // Each stat appears as its label followed by a bold, coloured grade letter, with
                // three spaces between stats.
                s += GradeLabels[i] + " <b><color=" + GradeColors[g] + ">" + StandStats.GradeLetter(g) + "</color></b>";
            }
            return s;
        }

        private static readonly Vector2 Mid = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Creates a white-sprite image tinted to the given colour and centred on its own pivot.
        /// Raycasts are off, so the HUD never intercepts clicks.
        /// </summary>
        private static GameObject Panel(Transform parent, string name, Vector2 anchor, Vector2 pos, Vector2 size, Color color)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            rt.anchorMin = rt.anchorMax = anchor;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = pos;
            rt.sizeDelta = size;
            var img = go.AddComponent<Image>();
            img.sprite = StandSprites.White();
            img.color = color;
            img.raycastTarget = false;
            return go;
        }

        /// <summary>
        /// Creates a centred, non-wrapping TextMeshPro label with a dark outline. Raycasts are off,
        /// as with Panel.
        /// </summary>
        private static TextMeshProUGUI Text(Transform parent, string text, float size, Color color, Vector2 anchor, Vector2 pos, Vector2 box)
        {
            var go = new GameObject("Text", typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            rt.anchorMin = rt.anchorMax = anchor;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = pos;
            rt.sizeDelta = box;
            var tmp = go.AddComponent<TextMeshProUGUI>();
            tmp.text = text;
            tmp.fontSize = size;
            tmp.color = color;
            tmp.alignment = TextAlignmentOptions.Center;
            tmp.enableWordWrapping = false;
            tmp.raycastTarget = false;
            tmp.outlineWidth = 0.2f;
            tmp.outlineColor = new Color32(10, 5, 20, 255);
            return tmp;
        }
    }
}
