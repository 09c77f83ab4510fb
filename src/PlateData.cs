// The plate a networked car shows: what its owner sent (city, code, number); empty until then.
public class PlateData
{
	public string area = string.Empty;
	public string code = string.Empty;
	public string number = string.Empty;

	public void Set(string area, string code, string number)
	{
		this.area = area ?? string.Empty;
		this.code = code ?? string.Empty;
		this.number = number ?? string.Empty;
	}
}
