// Stand-in for UnityEngine.UI: CanvasScaler and Image, as data only.
namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
        public float matchWidthOrHeight;
    }

    public class Image : Behaviour
    {
        public enum Type { Simple, Filled }
        public enum FillMethod { Horizontal, Radial360 }
        public enum Origin360 { Bottom, Right, Top }

        public Sprite sprite;
        public Color color = Color.white;
        public bool preserveAspect;
        public bool raycastTarget = true;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;
        public bool fillClockwise = true;
        /// <summary>
        /// This plain field accepts any value, while Unity's Image clamps fillAmount to the range 0
        /// to 1.
        /// </summary>
        public float fillAmount = 1f;
    }
}
