/*
 * Adds a light to an explosion that fades from its prefab intensity to zero over the exploder's
 * explodeDuration. onExplosionStarted picks the radius and starts the lightUp coroutine, which
 * spawns, fades and removes the light.
 */
using UnityEngine;
using System.Collections;

public class LightComponent : ExploderComponent
{
	public Light lightning;
	public float radius;

	IEnumerator lightUp(Exploder exploder)
	{
		Light light = (Light)Instantiate (lightning, transform.position, transform.rotation);
		light.transform.parent = transform;
		light.range = radius;
		float startIntencity = light.intensity;

		
		float startTime = Time.time;
		
		while(exploder.explodeDuration > Time.time - startTime)
		{
			
			// The fade is linear over the elapsed fraction. With a duration of 2 s, at 0.5 s the
			// intensity is 75% of the start value.
			light.intensity = Mathf.Lerp (startIntencity, 0, (Time.time - startTime) / exploder.explodeDuration);

			yield return new WaitForEndOfFrame ();			
		}
		
		Destroy (light);
		
		yield return null;
	}

	public override void onExplosionStarted(Exploder exploder)
	{
		

		// A radius of zero, or anything below 0.0001, means "not set", so the exploder's own
		// radius is used.
		if(radius < 0.0001f ) radius = exploder.radius;
		// The coroutine is started by name, so StopCoroutine("lightUp") can stop it.
		StartCoroutine ("lightUp",exploder);
	}
}
