// Stand-in for Unity's post-processing stack: layers, quick volumes and the colour-grading
// settings the time stop fades in, as data only.

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public void Override(T x) { }
    }

    public sealed class BoolParameter : ParameterOverride<bool> { }
    public sealed class FloatParameter : ParameterOverride<float> { }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter hueShift = new FloatParameter(), saturation = new FloatParameter(), contrast = new FloatParameter();
    }

    /// <summary>Sits on the camera; volumes on its layers colour what it shows.</summary>
    public class PostProcessLayer : MonoBehaviour
    {
        public LayerMask volumeLayer;
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }

    public sealed class PostProcessManager
    {
        public static readonly PostProcessManager instance = new PostProcessManager();

        public PostProcessVolume QuickVolume(int layer, float priority, params PostProcessEffectSettings[] settings)
        {
            var go = new GameObject("Quick Volume") { layer = layer };
            var volume = go.AddComponent<PostProcessVolume>();
            return volume;
        }
    }

    public static class RuntimeUtilities
    {
        public static void DestroyVolume(PostProcessVolume volume, bool destroyProfile, bool destroyGameObject = false)
        {
            Object.Destroy(destroyGameObject ? (Object)volume.gameObject : volume);
        }
    }
}
