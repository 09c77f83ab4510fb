using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Runtime.Serialization;

//-- This class handles serializing and de-serializing of data to be saved

public class SaveLoad {
	
	public static string currentFilePath = "ZRacerSaveData.dta";
	
	public static void Save(SaveData data)  //-- Save a player...gets the target path and passes to its overload function
	{
		Save(currentFilePath, data);
	}
	
	public static void Save(string filePath, SaveData data)
	{ 
		// FileMode.Create overwrites any existing save file.
		Stream stream = File.Open(filePath, FileMode.Create);
		BinaryFormatter bformatter = new BinaryFormatter();
		bformatter.Binder = new VersionDeserializationBinder(); 
		bformatter.Serialize(stream, data);
		stream.Close();
	}
	
	public static SaveData Load()   //-- Load a player...gets the target path (currently only one player can be saved at a time) and passes it to the overload function
	{
		return Load(currentFilePath);
	}
	
	public static SaveData Load(string filePath)  //-- Handles the case when the file is deleted or corrupted and data is null...it can cause a game crash
	{
		try{
			SaveData data = new SaveData();
			using (Stream stream = File.Open(filePath, FileMode.Open)) {
				BinaryFormatter bformatter = new BinaryFormatter();
				bformatter.Binder = new VersionDeserializationBinder(); 
				data = (SaveData)bformatter.Deserialize(stream);
			}
			return data;
		}
		catch{
			// Any failure, such as a missing file, corrupt data or a bad cast, returns a fresh
			// SaveData flagged error instead of throwing.
			return new SaveData{error = true};
		}
	}
}

public sealed class VersionDeserializationBinder : SerializationBinder   //-- Assembly deserialize binder
{ 
	public override System.Type BindToType( string assemblyName, string typeName )
	{ 
	if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) ) 
			{ 
				System.Type typeToDeserialize = null; 

				// The stored assembly name is replaced with the running assembly's, so saves
				// written by another build still resolve; only the type name has to match.
				assemblyName = Assembly.GetExecutingAssembly().FullName; 
				typeToDeserialize = System.Type.GetType( string.Format( "{0}, {1}", typeName, assemblyName ) ); 

				return typeToDeserialize; 
			} 

		return null;

		} 
	} 
