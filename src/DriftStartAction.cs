/*
 * Serializable action that switches one car, found by session id, into drift physics and raises
 * its skid sound ceiling to 2; DriftStopAction reverses both.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class DriftStartAction : GameAction {

	internal int CarId;
	
	public DriftStartAction()
	{
		TypeId = 12;
	}
	
	public override void Write(BinaryWriter w)
	{
		base.Write(w);
		w.Write(CarId);
	}
	
	public override void Read(BinaryReader r)
	{
		base.Read(r);
		CarId = r.ReadInt32();
	}
	
	public override IEnumerator Apply(GameSession session)
	{
		NetworkRigidbody car = session.cars.Find ((x) => {
			return x.sessionId == CarId;
		});
		
		// Unlike deletion, a missing car is logged as an error before the action ends.
		if (car == null) {
			Debug.LogError("Can not find car " + CarId);
			yield break;
		}
		
		
		car.GetComponent<CarPhysicsController>().carPhysicsState = CarPhysicsController.CarPhysicsState.Drift;
		utiles.SetComponentFValue(car.GetComponent<CarSound>(), "skidMaxVolume", 2 );

	}
	
	public override int GetMemSize()
	{
		return 8;
	}
	
}
