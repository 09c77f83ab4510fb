// E-mail address check: one @, a local part and a dotted domain, no spaces.
using System.Text.RegularExpressions;

public static class RegexUtilities
{
	static readonly Regex email = new Regex(@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$");

	public static bool IsValidEmail(string address)
	{
		return !string.IsNullOrEmpty(address) && email.IsMatch(address.Trim());
	}
}
