/*
 * Fills child flag entries from the scene object "FlagPrefab", and can lay the children out on a
 * grid sorted by country name.
 */
using UnityEngine;

public class ObjectsPadding : MonoBehaviour {

	public Vector2 padding=Vector2.zero;
	public int colums=5;

	// Use this for initialization
	void Start () {
		// Find Flag Prefab
		GameObject flagPrefab=GameObject.Find ("FlagPrefab");
		// Without a FlagPrefab, no child content is created.
		if(flagPrefab==null)return;

		for(int i=0;i<transform.childCount;i++)
		{
			Transform tmpTransform=transform.GetChild(i);

			flagInformation fi=tmpTransform.GetComponent<flagInformation>();
			if(fi)
			{
				fi.createContent (flagPrefab);
			}

		}
	}

	/// <summary>
	/// Children without flagInformation sort first; the comparison also renames both objects to
	/// their trimmed fileName plus "_Flag".
	/// </summary>
	static int CompareGoByCountryName( Transform x, Transform y )
	{
		flagInformation xMI=x==null ? null: x.GetComponent<flagInformation>();
		flagInformation yMI=y==null ? null: y.GetComponent<flagInformation>();

		if(xMI==null)
			return yMI==null ? 0: -1;
		if(yMI==null)
			return 1;
		
		// The first five characters of fileName are dropped before comparing.
		string strX=xMI.fileName.Remove (0,5);
		string strY=yMI.fileName.Remove (0,5);

		xMI.gameObject.name=strX+"_Flag";
		yMI.gameObject.name=strY+"_Flag";

		return (strX.CompareTo(strY));
	}

	void Reposition()
	{
		// Sort
		System.Collections.Generic.List<Transform> transformList =new System.Collections.Generic.List<Transform>();

		foreach(Transform tr in transform)
		{
			transformList.Add(tr);
		}

		transformList.Sort( CompareGoByCountryName ); 

		for(int i = 0; i < this.transform.childCount; ++i)
		{
			// Example: with colums 5, child 7 lands at row 1, column 2, so its position is (2 *
			// padding.x, padding.y, 0).
			int row=i/colums;
			int col=i%colums;
			transformList[i].localPosition=new Vector3 (col * padding.x,row * padding.y, 0);
		}
	}
}
