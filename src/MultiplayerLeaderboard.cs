/*
 * On press, stores the pressed flag and GuiManager.instance and logs an error.
 */
using UnityEngine;

public class MultiplayerLeaderboard : MonoBehaviour
{
    Manager m;
    GuiManager gui;
    bool pressed;

    private void Start()
    {}

    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            pressed = true;
            gui = GuiManager.instance;
            Debug.LogError("Is this used?");
        }
    }
}
