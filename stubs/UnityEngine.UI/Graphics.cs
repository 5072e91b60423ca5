// Stand-in for Unity's UI graphics (UnityEngine.Canvas, UnityEngine.UI Graphic, Image, RawImage, Text, layout
// group): only what the project's scripts call. They are state holders; nothing is drawn or laid out.

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        Material materialValue;

        public Color color = Color.white;

        /// <summary>The graphic's own material, made on first use.</summary>
        public Material material
        {
            get { return materialValue ?? (materialValue = new Material()); }
            set { materialValue = value; }
        }

        /// <summary>Fades the rendered alpha; nothing is rendered, so it changes no state.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
    }
}
