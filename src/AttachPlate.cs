using UnityEngine;

// Marks where a car carries its plates; fits the given plate there through the scene's NumbersPlatesPrefabs.
public class AttachPlate : MonoBehaviour
{
	public PlateData plate = new PlateData();

	public void Attach(string area, string code, string number)
	{
		plate.Set(area, code, number);
		NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
		GameObject car = transform.root.gameObject;
		if (plates != null && plates.NumbersPlates.Length > 0) plates.LinkToCar(car, plate.area, plate.code, plate.number);
	}
}
