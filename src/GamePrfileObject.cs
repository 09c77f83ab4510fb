/*
 * Keeps per-object fold and property-enable state in ObjectFold entries keyed by a
 * UnityEngine.Object, and reapplies the stored property settings for a chosen profile. All lookups
 * are linear scans of objectsFoldsState by reference. getObjectFold and setPropertyEnable create
 * an entry with fold value true the first time an object is seen. applyProfile can walk every
 * stored entry, only the entries for one of the three tracked lists, or first resolve a profile
 * name to its index in profiles.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GamePrfileObject : MonoBehaviour 
{

	[HideInInspector]
	public List<Component> componentsLST = new List<Component>();
	[HideInInspector]
	public List<GameObject> objectsLST = new List<GameObject>();
	[HideInInspector]
	public List<Material> materialsLST = new List<Material>();
	[HideInInspector]
	public List<ObjectFold> objectsFoldsState = new List<ObjectFold>();

	public GamePrfileObject()
	{
		// Each list starts with one null element, and applyProfile(int,int) passes that slot to
		// getFoldState as well; setObjectFold never stores an entry for null.
		componentsLST.Add(null);
		objectsLST.Add(null);
		materialsLST.Add(null);
	}
	
	/// <summary>
	/// A profile's position in this array is the profileId that applyProfile(string) passes on, so
	/// "Web" becomes 2.
	/// </summary>
	public static string[] profiles=new string[]
	{
		"Windows",
		"Mobile",
		"Web",
	};
	
	/// <summary>
	/// The cast to object makes this a reference comparison, which skips UnityEngine.Object's
	/// overloaded == that treats destroyed objects as null; the first matching entry or null is
	/// returned.
	/// </summary>
	ObjectFold getFoldState(object obj)
	{
		for(int i=0; i<objectsFoldsState.Count;i++)
			if((object)objectsFoldsState[i].objectId==obj)
			return objectsFoldsState[i];
		return null;
	}
	
	public bool remFoldState(object obj)
	{
		// For a Transform, the entries of its GameObject are removed too, before the Transform's
		// own entries.
		if(obj is Transform)
		remFoldState((obj as Transform).gameObject);
		for(int i=0; i<objectsFoldsState.Count;i++)
		if((object)objectsFoldsState[i].objectId==obj)
		{
			// The i-- keeps the index on the element that shifted into the removed slot, so
			// duplicate entries are all removed; the method always returns false.
			objectsFoldsState.RemoveAt(i);i--;
		}
		return false;
	}
	
	public bool getObjectFold(object obj)
	{
		ObjectFold fs = getFoldState(obj);
		if(fs!=null)
			return fs.foldValue;
		// An object with no entry reads as true, and that value is recorded so later reads find
		// it.
		setObjectFold(obj, true);
		return true;
	}
	
	public ObjectFold setObjectFold(object obj, bool val)
	{
		// Values that are not UnityEngine.Object return null and store nothing; an existing entry
		// is updated in place rather than duplicated.
		if(obj is UnityEngine.Object)
		{
			ObjectFold fs = getFoldState(obj);
			if(fs!=null)
			{
				fs.foldValue=val;
				return fs;
			}
			fs=new ObjectFold();
			fs.objectId=obj as UnityEngine.Object;
			fs.foldValue=val;
			objectsFoldsState.Add(fs);
			return fs;
		}
		return null;
	}
	
	public bool getPropertyEnable(object obj, string pname, object pvalue, Type ptype)
	{
		ObjectFold fs = getFoldState(obj);
		if(fs!=null)
			 return fs.getPropertyEnable(pname, pvalue, ptype);
		return false;
	}
	
	public void setPropertyEnable(object obj, string pname, object pvalue, Type ptype, bool val)
	{
		if(obj is UnityEngine.Object)
		{
			ObjectFold fs = getFoldState(obj);
			if(fs!=null)
			{
				fs.setPropertyEnable(pname, pvalue, ptype, val);
			}
			else
			{
				// When no entry exists, one is created with fold value true before the property is
				// stored on it.
				fs=setObjectFold(obj, true);
				if(fs!=null)
				fs.setPropertyEnable(pname, pvalue, ptype, val);			
			}
		}
	}
	
	public void applyProfile(int profileId)
	{
		// Entries whose objectId is null are skipped.
		for(int i=0;i<objectsFoldsState.Count;i++) if(objectsFoldsState[i].objectId!=null)
		objectsFoldsState[i].applyProperties(profileId);
	}
	public void applyProfile(int profileId, int type)
	{
		// type 0 walks componentsLST, 1 materialsLST and 2 objectsLST; any other value applies
		// nothing.
		if(type==0)
		{
			for(int i=0;i<componentsLST.Count;i++)
			{
				ObjectFold fs=getFoldState(componentsLST[i]);
				if(fs!=null)
					fs.applyProperties(profileId);
			}
			return;
		}

		if(type==1)
		{
			for(int i=0;i<materialsLST.Count;i++)
			{
				ObjectFold fs=getFoldState(materialsLST[i]);
				if(fs!=null)
					fs.applyProperties(profileId);
			}
			return;
		}

		if(type==2)
		{
			for(int i=0;i<objectsLST.Count;i++)
			{
				ObjectFold fs=getFoldState(objectsLST[i]);
				if(fs!=null)
					fs.applyProperties(profileId);
			}
			return;
		}
	}
	
	public void applyProfile(string name)
	{
		for(int i=0; i<profiles.Length;i++)
		if(name==profiles[i]){applyProfile(i);return;}
	}
	
	void Start () 
	{
	
	}
}
