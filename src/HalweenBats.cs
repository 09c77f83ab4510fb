/*
 * Shows the bats once per run: the first enable hides them until no object named "Tutorial"
 * remains, polling every 0.2 s, then shows them. Later enables destroy the bats.
 */
using UnityEngine;
using System.Collections;

public class HalweenBats : MonoBehaviour {
    public GameObject bats;
    /// <summary>
    /// Static, so it is shared by every instance.
    /// </summary>
    static bool played = false;

    void Start () {
    
            
    }
    void OnEnable()
    {
        if (!played)
        {
            StartCoroutine(on_enable());
        }
        else
        {
            Destroy(bats);
        }
    }
    IEnumerator on_enable()
    {
        bats.SetActive(false);
        while (GameObject.Find("Tutorial") != null)
        {
            yield return new WaitForSeconds(0.2f);
        }
        bats.SetActive(true);
        if (!gameObject.activeInHierarchy)
            yield break;
        played = true;
    }
}
