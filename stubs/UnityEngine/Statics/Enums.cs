// Stand-ins for the engine's small enums that src names: SystemLanguage, DeviceOrientation, TextAnchor.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Arabic, Chinese, Danish, English, French, German, Indonesian, Italian, Japanese, Korean,
        Polish, Russian, Spanish, Turkish, Vietnamese, Unknown
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
