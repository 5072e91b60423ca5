// Stand-in for TextMeshPro (TMPro): only what the project's scripts call. Text components are state holders;
// rich-text tags stay in the text as written.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;

        public float alpha
        {
            get { return color.a; }
            set { var c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
