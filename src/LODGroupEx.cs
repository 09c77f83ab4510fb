/*
 * Keeps each paired object active only while its renderer is visible. The check runs every frame,
 * in edit mode too because of ExecuteInEditMode. EnableGroup forces one entry's object on and the
 * others off.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LODGroupEx : MonoBehaviour
{
    [System.Serializable]
    public class LODGroup
    {
        /// <summary>
        /// The visibility source; Update skips entries without one.
        /// </summary>
        public Renderer renderer;
        /// <summary>
        /// The object switched on and off; null entries are skipped.
        /// </summary>
        public GameObject obj;
    }

    public List<LODGroup> groups;

    void Update()
    {
        for (int i = 0; i < groups.Count; i++)
        {
            LODGroup group = groups[i];
            if ( group == null || group.renderer == null)
            {
                continue;
            }
            if (group.renderer.isVisible)
            {
                if (group.obj == null )continue;
                // Compares before calling SetActive so objects already in the right state are left
                // alone.
                if (!group.obj.active)
                    group.obj.SetActive(true);
            }
            else
            {
                if (group.obj == null) continue;
                if (group.obj.active)
                    group.obj.SetActive(false);
            }
        }
    }

    public void EnableGroup(int group)
    {
        // An index outside the list deactivates every object; entries that have a renderer are
        // switched back by visibility on the next Update.
        for (int i = 0; i < groups.Count; i++)
        {
            LODGroup lodGroup = groups[i];
            if (i == group)
            {
                if (lodGroup.obj == null) continue;
                if (!lodGroup.obj.active)
                    lodGroup.obj.SetActive(true);
            }
            else
            {
                if (lodGroup.obj == null) continue;
                if (lodGroup.obj.active)
                    lodGroup.obj.SetActive(false);
            }
        }
    }
}
