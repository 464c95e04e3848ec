// Stand-in for the NoahPass Unity SDK: keeps its setup; Connect makes it available on a later frame once initialised.
using UnityEngine;

namespace NoahPass.Net
{
	public class NoahHandler
	{
		static NoahHandler instance;
		string secretKey;

		static NoahHandler() { EngineHost.Resetting += () => instance = null; }
		public static NoahHandler Instance { get { return instance ?? (instance = new NoahHandler()); } }
		public static bool NoahDebug { get; set; }
		public bool IsAvailable { get; private set; }
		public string AppId { get; private set; }

		public void Init(string appId, string secretKey)
		{
			AppId = appId;
			this.secretKey = secretKey;
		}

		public void Connect()
		{
			EngineHost.Post(() =>
			{
				IsAvailable = !string.IsNullOrEmpty(AppId) && !string.IsNullOrEmpty(secretKey);
				if (NoahDebug)
					Debug.Log("[NoahPass] connect " + (IsAvailable ? "ok" : "failed"));
			});
		}
	}
}
