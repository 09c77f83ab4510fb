// Stand-ins for the engine's cloud services src starts: analytics and crash reporting only record that they were started.
namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static string projectId { get; private set; }
        public static bool started { get { return projectId != null; } }
        public static void StartSDK(string appId) { projectId = appId; }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static string appId { get; private set; }
        public static bool initialized { get { return appId != null; } }
        public static void Init(string appId, string appVersion, string userData) { CrashReporting.appId = appId; }
    }
}
