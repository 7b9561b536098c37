// Stand-in for TextMesh Pro, UnityEngine.UI's Text, the legacy TextMesh and the headset SDK's
// OVRManager. Texts are kept as values; nothing is drawn, played or simulated.
using UnityEngine;

namespace TMPro
{
    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;
    }

    public class TextMeshPro : MonoBehaviour
    {
        public string text = string.Empty;
        public float fontSize = 36f;
        public Color color = Color.white;
        public VertexGradient colorGradient;
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object
    {
        public Material material;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color = Color.white;
    }
}

/// <summary>The headset's confirm-quit dialog: taken as confirmed.</summary>
public static class OVRManager
{
    public static void PlatformUIConfirmQuit() { Application.Quit(); }
}
