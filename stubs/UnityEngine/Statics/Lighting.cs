// Stand-ins for the engine's RenderSettings and LightmapSettings: they hold the scene's lighting values; nothing is lit.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    public static class LightmapSettings
    {
        static LightmapData[] maps = new LightmapData[0];

        // Like the engine, reading gives a copy of the array, so a change needs assigning back.
        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])maps.Clone(); }
            set { maps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }

        public static LightProbes lightProbes { get; set; }
    }
}
