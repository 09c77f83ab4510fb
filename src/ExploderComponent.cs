/*
 * Base class for effects that an Exploder notifies when its explosion starts.
 */
using UnityEngine;


public abstract class ExploderComponent : MonoBehaviour
{
	
	void Start ()
	{
	
	}
	
	public abstract void onExplosionStarted(Exploder exploder);
	
}
