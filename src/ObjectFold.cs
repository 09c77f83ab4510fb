// One object's entry in a GamePrfileObject: whether it is folded open in the editor and which property values are switched on; applying a profile
// writes each switched-on value (or, for an array value, its element for that profile) into the object's field or property.
using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
public class ObjectFold
{
	[Serializable]
	public class PropertyValue
	{
		public string name;
		public object value;
		public Type type;
		public bool enabled;
	}

	public UnityEngine.Object objectId;
	public bool foldValue;
	public List<PropertyValue> properties = new List<PropertyValue>();

	PropertyValue Find(string pname, Type ptype)
	{
		return properties.Find(p => p.name == pname && p.type == ptype);
	}

	public bool getPropertyEnable(string pname, object pvalue, Type ptype)
	{
		PropertyValue p = Find(pname, ptype);
		return p != null && p.enabled && Equals(p.value, pvalue);
	}

	public void setPropertyEnable(string pname, object pvalue, Type ptype, bool val)
	{
		PropertyValue p = Find(pname, ptype);
		if (p == null) properties.Add(p = new PropertyValue { name = pname, type = ptype });
		p.value = pvalue;
		p.enabled = val;
	}

	public void applyProperties(int profileId)
	{
		if (objectId == null) return;
		Type t = objectId.GetType();
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (PropertyValue p in properties)
		{
			if (!p.enabled) continue;
			object v = p.value;
			if (v is Array a && (p.type == null || !p.type.IsArray))
			{
				if (profileId < 0 || profileId >= a.Length) continue;
				v = a.GetValue(profileId);
			}
			FieldInfo f = t.GetField(p.name, flags);
			if (f != null) { f.SetValue(objectId, v); continue; }
			PropertyInfo prop = t.GetProperty(p.name, flags);
			if (prop != null && prop.CanWrite) prop.SetValue(objectId, v);
		}
	}
}
