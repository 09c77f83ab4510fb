/*
 * At start, deactivates its GameObject when the running platform is in the platforms list, which
 * must be assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideForPlatform : MonoBehaviour
{
    public List<RuntimePlatform> platforms;

    void Start()
    {
        if (platforms.Contains(Application.platform))
        {
            gameObject.SetActive(false);
        }
    }
}
