/*
 * Counterpart of DriftStartAction: it returns the car with the matching session id to normal
 * physics and lowers its skid volume ceiling from 2 back to 0.2.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class DriftStopAction : GameAction {

	internal int CarId;
	
	public DriftStopAction()
	{
		TypeId = 13;
	}
	
	public override void Write(BinaryWriter w)
	{
		// The field order must match Read: base fields first, then CarId as a 32-bit int.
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
		
		if (car == null) {
			Debug.LogError("Can not find car " + CarId);
			yield break;
		}
		
		
		car.GetComponent<CarPhysicsController>().carPhysicsState = CarPhysicsController.CarPhysicsState.Normal;
		utiles.SetComponentFValue(car.GetComponent<CarSound>(), "skidMaxVolume", 0.2f );

	}
	
	public override int GetMemSize()
	{
		return 8;
	}
	
}
