/*
 * Hides the scene's pause menu object when this component starts and reactivates it when the
 * component is destroyed.
 */
using UnityEngine;

public class SettingsInGame : MonoBehaviour
{
    private GameObject pauseMenu;

    void Start()
    {
        // GameObject.Find returns only active objects, so the menu must be active when Start runs.
        pauseMenu = GameObject.Find("Anchor - Pause Menu");
        if (pauseMenu != null)
            pauseMenu.SetActive(false);
    }

    void OnDestroy()
    {
        if (pauseMenu != null)
            pauseMenu.SetActive(true);
    }
}
