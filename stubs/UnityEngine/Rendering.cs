// Stand-in for the Unity engine's renderer, UI and post-processing package: they hold the values
// that the player loop's screen block shows.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView = 60;

        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * view.z;
            return new Vector3((view.x / (halfHeight * aspect) + 1) * 0.5f * Screen.width, (view.y / halfHeight + 1) * 0.5f * Screen.height, view.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
        public static float reflectionIntensity;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new();

        public Color GetColor(string name) => colors.GetValueOrDefault(name);
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Unity's material property copies the shared material the first time it is read; in this
        /// stub it is a plain field.
        /// </summary>
        public Material material = new Material();
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class RectTransformUtility
    {
        /// <summary>With no camera (an overlay canvas), the point relative to the rect's position.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Unity maps the point through the rect's plane, rotation and scale and can return
            // false; this stub only subtracts the position and always returns true.
            localPoint = (Vector3)screenPoint - rect.position;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class FloatParameter
    {
        public float value;
    }

    public class PostProcessEffectSettings : Object { }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter postExposure = new FloatParameter();
    }

    public class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new();
    }

    public class PostProcessVolume : Behaviour
    {
        public PostProcessProfile profile = new PostProcessProfile();
    }
}
