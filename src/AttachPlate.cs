using UnityEngine;

// Marks where a car carries its plates.
public class AttachPlate : MonoBehaviour
{
}
