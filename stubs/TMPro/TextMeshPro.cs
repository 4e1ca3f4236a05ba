// Stand-in for TextMeshPro (TMPro): text graphics that hold their text, font and layout settings.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopRight = 260
    }

    /// <summary>
    /// Here this derives straight from Object, while in TextMeshPro it is a ScriptableObject,
    /// through TMP_Asset.
    /// </summary>
    public class TMP_FontAsset : Object
    {
    }

    public class TMP_Settings : Object
    {
        public static TMP_FontAsset defaultFontAsset { get; } = new TMP_FontAsset { name = "Default TMP Font" };
    }

    public abstract class TMP_Text : Graphic
    {
        public bool enableWordWrapping { get; set; } = true;
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; }
        public TMP_FontAsset font { get; set; }
        public virtual Material fontSharedMaterial { get; set; }
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
