/*
 * Fills a fixed, inspector-configured list of stat rows once at Start. For each Stat it reads the
 * value from GameData.Current by key and writes the display name and formatted value into the
 * row's nameLabel and valueLabel children. It then tints the value and hides children named flag.
 * Formatting follows the Stat's PlayerPrefsWrapper.DataType through parseStringFromValue;
 * roundToDecimal forces two decimals, and the WallWalkPeriod key is shown as hours, minutes or
 * seconds. Two and a half seconds after filling, the credits scroller is enabled if one is
 * assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PlayerPrefs = PlayerPrefsWrapper;


public class StatsView : MonoBehaviour
{

	#region publicVariales

	public enum DataType
	{
		Integer ,
		Float ,
		String ,
	}

	[Serializable] public class Stat
	{
		public string key;
		public string name;
		public PlayerPrefsWrapper.DataType type = PlayerPrefsWrapper.DataType.IntType;
		public Color col = Color.white;
		[HideInInspector]
		public object value;
		public GameObject statObject;
		public bool roundToDecimal;


	}
	public Stat[] allStats;
	public CreditScrollUp _CreditScrollUp;
	#endregion
	public GameObject leaderBoardItemIcon;
	public UIDraggableCamera viewCamera;
	public Transform rootForBounds;
	public Vector2 cellSize;
	public Vector3 scale = Vector3.one;

    private GuiManager gui;

    void Start()
	{
        StopAllCoroutines();
        StartCoroutine(DoFilling());
    }

	object getValue( string key , PlayerPrefs.DataType typeIndex )
	{

		if ( typeIndex == PlayerPrefs.DataType.StringType )
		{
			return PlayerPrefs.GetString( key );
		}
		else if ( typeIndex == PlayerPrefs.DataType.IntType )
		{
			return PlayerPrefs.GetInt( key );
		}
		else if ( typeIndex == PlayerPrefs.DataType.FloatType )
		{
			return PlayerPrefs.GetFloat( key );
		}

		Debug.LogError( "Unknow key type " + key + " " + typeIndex );
		return string.Empty;
	}

	IEnumerator DoFilling()
	{
		if ( this.allStats == null || this.allStats.Length == 0 )
		{
			// With no stats configured, the view shows GuiManager's empty state and stops, so the
			// credits scroller is never enabled.
			GuiManager.ShowNoStateToShow( gameObject );
			yield break;

		}

		GuiManager.DestroyLastProgress();
		int count = 0;
		while ( count < this.allStats.Length )
		{

			Stat stat = this.allStats[ count ];

			stat.value = GameData.Current.GetFieldValue( stat.key );

			GameObject lbii = stat.statObject;

			UILabel nameLabel = utiles.findChildByName <UILabel>( lbii , "nameLabel" , false );
			if ( nameLabel != null )
				nameLabel.text = stat.name;

			UILabelDynamic valueLabel = utiles.findChildByName <UILabelDynamic>( lbii , "valueLabel" , false );
			if ( valueLabel != null )
			{
				if ( stat.roundToDecimal )
				{
					// Round trip through text: the value is formatted by type, parsed back as a
					// float and printed with two decimals, so an int 7 shows as 7.00.
					valueLabel.TextKey = (float.Parse( parseStringFromValue( stat.value , stat.type ) ).ToString( "0.00" ));
					if ( stat.key ==  "WallWalkPeriod") 
						valueLabel.TextKey = formatTime((float) stat.value);
				}
				else
					valueLabel.TextKey = parseStringFromValue( stat.value , stat.type );
				valueLabel.color = stat.col;
			}
			utiles.enableChildrenByName( lbii.transform , false , "flag" );

			count++;
		}

		yield return new WaitForSeconds( 2.5f );
		if(_CreditScrollUp!=null)
		_CreditScrollUp.enabled = true;
	}

	private string parseStringFromValue( object vValue , PlayerPrefs.DataType dType )
	{

		// A null value and the NaT type give an empty string, and so does any type not matched
		// below.
		if ( vValue != null && dType != PlayerPrefs.DataType.NaT )
		{

			try
			{
				if ( dType == PlayerPrefsWrapper.DataType.StringType )
				{
					string v = (string)vValue;
					return v;
				}

				if ( dType == PlayerPrefsWrapper.DataType.FloatType )
				{
					float v = (float)vValue;
					return v.ToString( "0.00" );
				}

				if ( dType == PlayerPrefsWrapper.DataType.IntType )
				{
					int v = (int)vValue;
					return v.ToString();
				}
			}
			catch ( Exception ex )
			{
				Debug.LogException( ex );
			}


		}

		return string.Empty;
	}

	/// <summary>
	/// Picks the largest unit that reaches at least one whole step: 5400 gives 1.50h; 90 gives h
	/// 0.025, then min 1.5, so 1.50m; 45 gives 45.00s.
	/// </summary>
	private string formatTime(float value)
	{

		float h = value / 3600f;
		if (((int)h) > 0 ) return h.ToString("0.00") + "h";
		float min = value / 60f;
		if (((int)min) > 0 ) return min.ToString("0.00") + "m";
		return value.ToString("0.00") + "s";
	}


}
