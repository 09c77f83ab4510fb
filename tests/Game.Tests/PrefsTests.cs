/*
 * Checks that EncryptedPlayerPrefs stores ints and strings in PlayerPrefs in a form that reads
 * back correctly but doesn't show the plain value. It also checks that the caller's default comes
 * back for a value that was altered, copied from another key, or written through plain
 * PlayerPrefs. The engine collection keeps these tests from running alongside other engine tests.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PrefsTests
{
	public PrefsTests()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		PlayerPrefs.DeleteAll();
	}

	[Fact]
	public void EncryptedRoundTripsAndHidesValue()
	{
		EncryptedPlayerPrefs.SetInt("e.i", 1234);
		EncryptedPlayerPrefs.SetString("e.s", "Country-ae");
		Assert.Equal((1234, "Country-ae"), (EncryptedPlayerPrefs.GetInt("e.i"), EncryptedPlayerPrefs.GetString("e.s", "x")));
		Assert.DoesNotContain("1234", PlayerPrefs.GetString("e.i"));
		Assert.DoesNotContain("Country", PlayerPrefs.GetString("e.s"));
		Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("e.s", -1));
	}

	[Fact]
	public void EncryptedRejectsTamperedCopiedOrPlainValues()
	{
		EncryptedPlayerPrefs.SetInt("e.a", 5);
		string raw = PlayerPrefs.GetString("e.a");
		PlayerPrefs.SetString("e.b", raw);
		string[] part = raw.Split(':');
		byte[] data = System.Convert.FromBase64String(part[0]);
		// Changes the second byte of the first Base64 part and keeps the part after the colon as
		// it was.
		data[1] ^= '5' ^ '9';
		PlayerPrefs.SetString("e.a", System.Convert.ToBase64String(data) + ":" + part[1]);
		PlayerPrefs.SetInt("e.c", 9);
		PlayerPrefs.SetString("e.d", "9");
		Assert.Equal((-1, -1, -1, -1), (EncryptedPlayerPrefs.GetInt("e.a", -1), EncryptedPlayerPrefs.GetInt("e.b", -1),
			EncryptedPlayerPrefs.GetInt("e.c", -1), EncryptedPlayerPrefs.GetInt("e.d", -1)));
	}
}
