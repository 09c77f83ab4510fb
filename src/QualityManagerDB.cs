/*
 * Maps exact device model strings to quality scores, returning QualityManager's default of 50 for
 * any model not in the table.
 */
using System.Collections.Generic;

public class QualityManagerDB
{
	private Dictionary<string, int> devicesQuality = new Dictionary<string, int>(1000);

	public QualityManagerDB ()
	{
		devicesQuality["Intel(R) Core(TM) i7-3960X CPU @ 3.30GHz (16301 MB)"] = 100;
	}
	
	public int GetDeviceQuality(string model)
	{
		int quality;
		if(devicesQuality.TryGetValue(model, out quality))
			return quality;
		else
			return QualityManager.defaulQuality;
	}
}
