// The menus area's endpoint: the device rating that QualityManager asks for. Ratings set for a model are kept while the server runs; an unknown
// model is rated by its device type. Devices rated below MinMultiplayerQuality may not play online and get the warning text.
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
	public partial class Server
	{
		public readonly Dictionary<string, int> DeviceRatings = new Dictionary<string, int>();
		public int MinMultiplayerQuality = 30;
		public string LowDeviceMessage = "Performance maybe low on your device!";

		partial void RegisterMenus()
		{
			Route("get_device_info.jsp", r =>
			{
				string model = r.Field("deviceModel");
				if (model.Length == 0) return JsonMapper.ToJson(new Dictionary<string, object> { { "Error", "deviceModel is missing" } });
				if (!DeviceRatings.TryGetValue(model, out int quality)) quality = r.Field("deviceType") == "Desktop" ? 100 : 50;
				bool online = quality >= MinMultiplayerQuality;
				return JsonMapper.ToJson(new Dictionary<string, object>
				{
					{ "Details", new Dictionary<string, object> { { "DeviceQuality", quality }, { "Multiplayer", online ? -1 : 0 } } },
					{ "Error", null },
					{ "MultiplayerMessage", online ? "" : LowDeviceMessage },
				});
			});
		}
	}
}
