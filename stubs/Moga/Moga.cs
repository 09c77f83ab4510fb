// Stand-ins for the Moga controller plugin's Moga_ControllerManager and Moga_Input: components only; no Moga controller is connected here.
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{
}

public class Moga_Input : MonoBehaviour
{
}
