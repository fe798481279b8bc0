// Stand-in for UnityEngine's fonts (Font): held, never rasterised.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }
    }
}
