/*
 * Plays a looping horn sound while the sibling CarControl's honkHorn is true, and stops it once
 * the flag clears.
 */
using UnityEngine;

public class Horn : MonoBehaviour {

	CarControl carControl;
    public AudioSource aSource;

    void Start()
    {
        if (carControl == null)
        {
            carControl = GetComponent<CarControl>();
        }
     
        if (aSource == null)
        {
            // When no source is assigned, looks for an AudioSource on a child named Horn.
            aSource = utiles.findChildByName<AudioSource>(transform, "Horn");
        }
 
        if (aSource != null)
        {
            aSource.Stop();
            aSource.loop = true;
        }
    }

	void Update () {
	
        if ( carControl == null || aSource == null)
		{
			return;
        }

		if ( carControl.honkHorn)
		{
			if ( !aSource.isPlaying)
			{
				aSource.Play();
			}
		}
		else
		{
			if (aSource.isPlaying)
			{
				aSource.Stop();
			}
		}
    }
}
