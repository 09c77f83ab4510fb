// Stand-ins for the engine's small enums that src names: SystemLanguage, DeviceOrientation, TextAnchor.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Arabic, Chinese, Danish, English, French, German, Indonesian, Italian, Japanese, Korean,
        Polish, Russian, Spanish, Turkish, Vietnamese
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter }
}
