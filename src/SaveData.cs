// What SaveLoad writes to and reads from its local file; error marks a file that could not be read.
[System.Serializable]
public class SaveData
{
	public bool error;
}
