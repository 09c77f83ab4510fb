/*
 * Cycles a game length in minutes through the times array, showing minutes in timeLabel and saving
 * seconds under gameTime.
 */
using UnityEngine;



public class telvabex_changeTimeButton : MonoBehaviour
{
	public int[] times;
	public UILabel timeLabel;
	// Use this for initialization
	void Start ()
	{
	
	}

	void OnEnable()
	{
		if ( times.Length > 0 )
		{
			bool exist = false;
			int value = PlayerPrefsWrapper.GetInt("gameTime",-1);
			// A missing value defaults to 300 seconds, five minutes; a stored value whose minutes
			// are not in times is replaced by the first entry.
			if (value == -1)
			{
				value = 300;
				PlayerPrefsWrapper.SetInt("gameTime",300);
			}
			int i = value/60;
			foreach (int x in times)
			{
				if (x == i) {exist=true;break;}
			}
			if (exist)
			{
				timeLabel.text = (value/60).ToString();
			}
			else
			{
				timeLabel.text = times[0].ToString();
				PlayerPrefsWrapper.SetInt("gameTime",times[0]*60);
			}
		}
	}

	void OnClick()
	{
		for ( int i = 0 ; i < times.Length ; i++ )
		{
			// The label text marks the current entry, and after the last entry it wraps to index
			// 0; with times 3, 5, 10 and label 10, it shows 3 and stores 180.
			if ( times[ i ].ToString() == timeLabel.text )
			{
				int j = i + 1;
				if ( j >= times.Length )
				{
					j = 0;
				}
				timeLabel.text = times[ j ].ToString();
				PlayerPrefsWrapper.SetInt( "gameTime" , times[ j ] * 60 );
				break;
			}
		}
	}
}
