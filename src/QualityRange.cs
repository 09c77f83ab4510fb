// A group of objects that SetQuality2 shows only on devices rated above Quality.
using UnityEngine;

[System.Serializable]
public class QualityRange
{
	public int Quality;
	public GameObject[] Objects = new GameObject[0];
}
