/*
 * Activates the objects of at most one entry in Ranges, picked by comparing
 * QualityManager.DeviceQuality with each entry's Quality, and deactivates the objects of every
 * other entry; Start applies this once, and setQuality can be called again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetQuality2 : MonoBehaviour
{
    public List<QualityRange> Ranges;

    void Start()
    {
        setQuality();
    }

    void enableObjects(QualityRange range)
    {
        for (int i = 0; i < range.Objects.Length; i++)
        {
            // Null slots in the array are skipped rather than failing.
            if (range.Objects[i] == null)
            {
                continue;
            }

            range.Objects[i].SetActive(true);
        }
    }

    void disableObjects(QualityRange range)
    {
        for (int i = 0; i < range.Objects.Length; i++)
        {
            if (range.Objects[i] == null)
            {
                continue;
            }

            range.Objects[i].SetActive(false);
        }
    }

    void disableAllExcept(QualityRange range)
    {
        for (int i = 0; i < Ranges.Count; i++)
        {
            if (Ranges[i] == range)
            {
                continue;
            }

            disableObjects(Ranges[i]);
        }
    }

    public void setQuality()
    {
        int indexEnableAfter = -1;

        // Scans from the last entry down, and the first entry whose Quality is strictly below the
        // device quality wins: with Qualities 0, 1, 2 and device quality 2, entry 2 is disabled
        // and entry 1 is enabled.
        for (int i = Ranges.Count - 1; i >= 0; i--)
        {
            QualityRange range = Ranges[i];

            if (QualityManager.DeviceQuality > Ranges[i].Quality)
            {
                enableObjects(range);
                indexEnableAfter = i;
                break;
            }
            else
            {
                disableObjects(range);
            }
        }


        // The first loop stopped at the winner, so entries below it were never visited; with no
        // winner the index stays -1 and this loop does not run.
        for (int i = indexEnableAfter - 1; i >= 0; i--)
        {
            QualityRange range = Ranges[i];
            disableObjects(range);
        }
    }

}
