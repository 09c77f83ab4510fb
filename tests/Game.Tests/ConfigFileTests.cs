using System;
using Xunit;

[Collection("engine")]
public class ConfigFileTests
{
	[Fact]
	public void ServersComeFromTheSetting()
	{
		string old = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		try
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://10.0.0.5:9000/api/");
			Assert.Equal("http://10.0.0.5:9000/api/", ConfigFile.SERVER_URL);
			foreach (string url in new[] { ConfigFile.IM_URL, ConfigFile.InformationServer, ConfigFile.InAppVerificationServer, ConfigFile.AD_PRIORITY_URL })
				Assert.StartsWith("http://10.0.0.5:9000/api/", url);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Assert.Equal("http://127.0.0.1:8080/", ConfigFile.SERVER_URL);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", old);
		}
	}
}
