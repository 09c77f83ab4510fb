// Stand-in for the engine's Screen: a 1280x720 window whose size the host or tests may change.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }
}
