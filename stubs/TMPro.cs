// Stand-in for TextMeshPro: text components that keep their text, colour and size.
using UnityEngine;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles { Bold = 1, Italic = 2 }
    public enum TextAlignmentOptions { Center, Right, Top }
    public enum TextOverflowModes { Overflow, Ellipsis }

    public abstract class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public float fontSize = 36f;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment;
        public bool enableWordWrapping = true;
        public Color color = Color.white;
        public float outlineWidth;
        public Color32 outlineColor;
        public bool enableAutoSizing;
        public float fontSizeMin, fontSizeMax;
        public TextOverflowModes overflowMode;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    /// <summary>Text in the world, beside the players.</summary>
    public class TextMeshPro : TMP_Text { }

    /// <summary>Text on a canvas, such as the HUD.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
