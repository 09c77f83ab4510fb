using UnityEngine;
using Xunit;

[Collection("engine")]
public class PrefsTests
{
	[Fact]
	public void WrapperKeepsEachType()
	{
		PlayerPrefsWrapper.SetInt("t.i", 42);
		PlayerPrefsWrapper.SetFloat("t.f", 1.5f);
		PlayerPrefsWrapper.SetString("t.s", "abc");
		Assert.Equal((42, 1.5f, "abc"), (PlayerPrefsWrapper.GetInt("t.i"), PlayerPrefsWrapper.GetFloat("t.f"), PlayerPrefsWrapper.GetString("t.s")));
		Assert.True(PlayerPrefsWrapper.HasKey("t.s"));
		Assert.False(PlayerPrefsWrapper.HasKey("t.none"));
		Assert.Equal((3, "d"), (PlayerPrefsWrapper.GetInt("t.none", 3), PlayerPrefsWrapper.GetString("t.none", "d")));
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
		PlayerPrefs.SetString("e.a", (raw[0] == 'A' ? 'B' : 'A') + raw.Substring(1));
		PlayerPrefs.SetInt("e.c", 9);
		PlayerPrefs.SetString("e.d", "9");
		Assert.Equal((-1, -1, -1, -1), (EncryptedPlayerPrefs.GetInt("e.a", -1), EncryptedPlayerPrefs.GetInt("e.b", -1),
			EncryptedPlayerPrefs.GetInt("e.c", -1), EncryptedPlayerPrefs.GetInt("e.d", -1)));
	}
}
