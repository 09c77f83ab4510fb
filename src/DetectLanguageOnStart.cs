/*
 * Component whose constructor and Start are both empty, so it has no runtime effect.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using SerializeField = UnityEngine.SerializeField;

public class DetectLanguageOnStart: MonoBehaviour
{
    public DetectLanguageOnStart()
    {
    }

    public void Start()
    {
    }
}
