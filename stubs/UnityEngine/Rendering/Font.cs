// Stand-in for UnityEngine's fonts (Font, FontStyle, TextAnchor): held, never rasterised.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
