// Stand-in for the MiniJSON copy bundled with the MoPub SDK: forwards to MiniJSON.Json.
namespace MoPubInternal.ThirdParty.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }
	}
}
