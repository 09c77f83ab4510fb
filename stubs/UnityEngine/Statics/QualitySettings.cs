// Stand-in for the engine's QualitySettings: holds the quality level and LOD bias; renders nothing differently.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
        public static float lodBias { get; set; } = 1f;
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good }
}
