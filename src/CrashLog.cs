/*
 * Keeps this object across scene loads and starts crash reporting.
 */
using UnityEngine;

public class CrashLog : MonoBehaviour {
    void Awake() {
        DontDestroyOnLoad(gameObject);
        UnityEngine.CrashLog.CrashReporting.Init("YOUR_CRASHLOG_APP_ID", "", "");
    }
}
