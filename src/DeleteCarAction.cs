/*
 * Serializable action that removes a car, matched by session id, from the session's list and
 * destroys its object; an unknown id ends quietly.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class DeleteCarAction : GameAction {

	internal int CarId;
	
	public DeleteCarAction()
	{
		TypeId = 7;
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
		
		if (car == null)
			yield break;
		
		// Removing the car from the list before destroying it keeps the list free of destroyed
		// objects.
		session.cars.Remove (car);
		MonoBehaviour.DestroyImmediate (car.gameObject);
		yield break;
	}
	
	public override int GetMemSize()
	{
		return 4;
	}
	
}
