using UnityEngine;

// The path mode's initializer; SetGameMode only switches it on or off, and the path mode has no logic of its own.
public class InitializeSystem : MonoBehaviour
{
}
