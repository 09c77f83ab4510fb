using UnityEngine;

// The number plate editor: the player's plate (city, code letters, number) kept in prefs and read by every car that
// shows it. OK saves what was typed, fits the plates on the garage car again and closes the editor.
public class NumberPlateSetter : MonoBehaviour
{
	public static string player_Area_plate { get { return PlayerPrefsWrapper.GetString("car_areaplate", string.Empty); } }
	public static string player_code_plate { get { return PlayerPrefsWrapper.GetString("car_codeplate", string.Empty); } }
	public static string player_number_plate { get { return PlayerPrefsWrapper.GetString("car_numberplate", "DRIFT"); } }

	public const int MaxCode = 2;
	public const int MaxNumber = 5;

	public UIInput codeInput;
	public UIInput numberInput;
	public UILabel cityLabel;
	public int cityIndex;

	void OnEnable()
	{
		if (codeInput != null) codeInput.text = player_code_plate;
		if (numberInput != null) numberInput.text = player_number_plate;
		NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
		cityIndex = PlayerPrefsWrapper.GetInt("car_areaplate_selected", 0);
		if (plates != null && plates.NumbersPlates.Length > 0)
			cityIndex = Mathf.Clamp(cityIndex, 0, plates.NumbersPlates.Length - 1);
		ShowCity();
	}

	void ShowCity()
	{
		NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
		if (cityLabel != null && plates != null && cityIndex < plates.NumbersPlates.Length)
			cityLabel.text = plates.NumbersPlates[cityIndex].cityName;
	}

	void OnOK()
	{
		string city = player_Area_plate;
		NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
		if (plates != null && cityIndex < plates.NumbersPlates.Length) city = plates.NumbersPlates[cityIndex].cityName;
		if (Save(city, codeInput != null ? codeInput.text : player_code_plate, numberInput != null ? numberInput.text : player_number_plate))
			Close();
	}

	void OnCancel() { Close(); }

	void Close()
	{
		gameObject.SetActive(false);
		if (CameraRotate.instance != null) CameraRotate.instance.EnableGUI();
	}

	// Code: up to two letters; number: one to five letters or digits. A plate that breaks the rules is not saved.
	public static bool Save(string city, string code, string number)
	{
		code = (code ?? string.Empty).Trim().ToUpperInvariant();
		number = (number ?? string.Empty).Trim().ToUpperInvariant();
		if (code.Length > MaxCode || number.Length == 0 || number.Length > MaxNumber) return false;
		foreach (char ch in code) if (!char.IsLetter(ch)) return false;
		foreach (char ch in number) if (!char.IsLetterOrDigit(ch)) return false;

		PlayerPrefsWrapper.SetString("car_areaplate", city ?? string.Empty);
		PlayerPrefsWrapper.SetString("car_codeplate", code);
		PlayerPrefsWrapper.SetString("car_numberplate", number);
		EncryptedPlayerPrefs.SetInt("car_areaplate_setted", 1);
		NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
		if (plates != null)
		{
			int i = System.Array.FindIndex(plates.NumbersPlates, p => p.cityName == city);
			if (i >= 0) PlayerPrefsWrapper.SetInt("car_areaplate_selected", i);
			if (CarInformations.garageCar != null) plates.LinkToCar(CarInformations.garageCar, city, code, number);
		}
		PlayerPrefsWrapper.Save();
		return true;
	}
}
