// Stand-in for the game's backend SDK and its server: logins and expiring tokens, roles, payments, cloud save slots, news, price and the published version, kept in files under persistentDataPath/GameServer/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace CaldeZa
{
	/// <summary>
	/// Every request answers on a later frame with a ResultMessage: code 0 is success, -1 no
	/// connection, 400 bad request, 401 no valid token, 404 not found, 120 payment used by another
	/// account. The session (token, user) is kept in PlayerPrefs like a client SDK would.
	/// </summary>
	public class PhoenixSDK : MonoBehaviour
	{
		public const string DATE_FORMAT = "dd/MM/yyyy HH:mm:ss";
		const string KEY_TOKEN = "phx_access_token";
		const string KEY_USER = "phx_user_id";
		const int ROLE_PREMIUM = 1, ROLE_SUBSCRIBE = 2;

		// Seconds an access token lasts, and extra seconds before each answer.
		public float tokenLifetime = 3600f;
		public float responseDelay = 0f;

		static string RootPath { get { return Application.persistentDataPath + "/GameServer/"; } }

		/// <summary>
		/// The logged-in account, empty after Logout.
		/// </summary>
		public string UserId { get { return PlayerPrefs.GetString(KEY_USER, string.Empty); } }

		public bool isAccessTokenValid()
		{
			return _User() != null;
		}

		// ---- host side: what the server is told by its operators ----

		public void PublishNews()
		{
			_Write("news", (_ReadInt("news") + 1).ToString());
		}

		public void SetPremiumPrice(string price, string currencyCode)
		{
			_Write("price", price + "\n" + currencyCode);
		}

		/// <summary>
		/// The newest build, the oldest build still supported, and where to download the newest.
		/// </summary>
		public void PublishVersion(int latest, int minimum, string downloadUrl)
		{
			_Write("version", latest + "\n" + minimum + "\n" + downloadUrl);
		}

		// ---- requests ----

		/// <summary>
		/// Exchanges a sign-in auth code for an access token of the given player's account.
		/// </summary>
		public void Login(string authCode, string playerId, Action<ResultMessage<TokenResult>> callback)
		{
			_Reply(callback, () => {
				if (string.IsNullOrEmpty(authCode) || string.IsNullOrEmpty(playerId)) {
					return _Result<TokenResult>(400, null);
				}
				string token = Guid.NewGuid().ToString("N");
				DateTime expire = DateTime.UtcNow.AddSeconds(tokenLifetime);
				_Write("sessions/" + token, playerId + "\n" + expire.Ticks);
				PlayerPrefs.SetString(KEY_TOKEN, token);
				PlayerPrefs.SetString(KEY_USER, playerId);
				return _Result(0, new TokenResult { accessToken = token, expireDate = expire.ToString(DATE_FORMAT, CultureInfo.InvariantCulture) });
			});
		}

		public void Logout()
		{
			string path = RootPath + "sessions/" + PlayerPrefs.GetString(KEY_TOKEN, "-");
			if (File.Exists(path)) {
				File.Delete(path);
			}
			PlayerPrefs.DeleteKey(KEY_TOKEN);
			PlayerPrefs.DeleteKey(KEY_USER);
		}

		/// <summary>
		/// Role bits: 1 premium (this game), 2 subscriber (all games).
		/// </summary>
		public void GetRole(Action<ResultMessage<int>> callback)
		{
			_Call(callback, u => _Result(0, _ReadInt(u + "role")));
		}

		/// <summary>
		/// Records a store purchase and answers its payment id.
		/// </summary>
		public void VerifyPayment(string sku, string currencyCode, bool isSubscription, Action<ResultMessage<string>> callback)
		{
			_Call(callback, u => {
				if (string.IsNullOrEmpty(sku)) {
					return _Result<string>(400, null);
				}
				string id = Guid.NewGuid().ToString("N");
				_Write("payments/" + id, sku + "\n" + currencyCode + "\n" + (isSubscription ? 1 : 0) + "\n");
				return _Result(0, id);
			});
		}

		/// <summary>
		/// Binds a payment to the account and raises its role; answers the new role.
		/// </summary>
		public void UpdateRole(string paymentId, Action<ResultMessage<int>> callback)
		{
			_Call(callback, u => {
				string payment = string.IsNullOrEmpty(paymentId) || paymentId.Contains("/") ? null : _Read("payments/" + paymentId);
				if (payment == null) {
					return _Result(404, 0);
				}
				string[] f = payment.Split('\n');
				if (f[3] != string.Empty && f[3] != u) {
					return _Result(120, 0);
				}
				_Write("payments/" + paymentId, f[0] + "\n" + f[1] + "\n" + f[2] + "\n" + u);
				int role = _ReadInt(u + "role") | (f[2] == "1" ? ROLE_SUBSCRIBE : ROLE_PREMIUM);
				_Write(u + "role", role.ToString());
				return _Result(0, role);
			});
		}

		/// <summary>
		/// The account's cloud slots in slot order; gameCellId is the slot index.
		/// </summary>
		public void ListCells(Action<ResultMessage<GameCellDTO[]>> callback)
		{
			_Call(callback, u => {
				List<GameCellDTO> cells = new List<GameCellDTO>();
				if (Directory.Exists(RootPath + u)) {
					foreach (string file in Directory.GetFiles(RootPath + u, "*.sav")) {
						cells.Add(_Cell(u, Path.GetFileNameWithoutExtension(file)));
					}
				}
				cells.Sort((a, b) => int.Parse(a.gameCellId).CompareTo(int.Parse(b.gameCellId)));
				return _Result(0, cells.ToArray());
			});
		}

		public void UploadCell(int slot, byte[] data, Action<ResultMessage<GameCellDTO>> callback)
		{
			_Call(callback, u => {
				if (data == null || data.Length == 0) {
					return _Result<GameCellDTO>(400, null);
				}
				string now = DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
				string meta = _Read(u + slot + ".txt");
				_Write(u + slot + ".txt", (meta == null ? now : meta.Split('\n')[0]) + "\n" + now);
				File.WriteAllBytes(RootPath + u + slot + ".sav", data);
				return _Result(0, _Cell(u, slot.ToString()));
			});
		}

		public void DownloadCell(int slot, Action<ResultMessage<byte[]>> callback)
		{
			_Call(callback, u => {
				string path = RootPath + u + slot + ".sav";
				return File.Exists(path) ? _Result(0, File.ReadAllBytes(path)) : _Result<byte[]>(404, null);
			});
		}

		/// <summary>
		/// How many news items were published; no sign-in needed.
		/// </summary>
		public void GetNewsVersion(Action<ResultMessage<int>> callback)
		{
			_Reply(callback, () => _Result(0, _ReadInt("news")));
		}

		public void GetPremiumPrice(Action<ResultMessage<PremiumPrice>> callback)
		{
			_Reply(callback, () => {
				string price = _Read("price");
				if (price == null) {
					return _Result<PremiumPrice>(404, null);
				}
				string[] f = price.Split('\n');
				return _Result(0, new PremiumPrice { price = f[0], currencyCode = f[1] });
			});
		}

		/// <summary>
		/// The published version and whether clientVersion is still supported; 404 before any is
		/// published. No sign-in needed.
		/// </summary>
		public void CheckVersion(int clientVersion, Action<ResultMessage<ForceUpdateResponse>> callback)
		{
			_Reply(callback, () => {
				string version = _Read("version");
				if (version == null) {
					return _Result<ForceUpdateResponse>(404, null);
				}
				string[] f = version.Split('\n');
				return _Result(0, new ForceUpdateResponse { version = int.Parse(f[0]), supported = clientVersion >= int.Parse(f[1]), downloadUrl = f[2] });
			});
		}

		// ---- server internals ----

		// The user of the current token while it has not expired, else null.
		string _User()
		{
			string token = PlayerPrefs.GetString(KEY_TOKEN, string.Empty);
			string session = token == string.Empty ? null : _Read("sessions/" + token);
			if (session == null) {
				return null;
			}
			string[] f = session.Split('\n');
			return DateTime.UtcNow.Ticks < long.Parse(f[1]) ? f[0] : null;
		}

		// Requests that need a valid token; work gets the account's folder.
		void _Call<T>(Action<ResultMessage<T>> callback, Func<string, ResultMessage<T>> work)
		{
			_Reply(callback, () => {
				string user = _User();
				return user == null ? _Result(401, default(T)) : work("users/" + user + "/");
			});
		}

		void _Reply<T>(Action<ResultMessage<T>> callback, Func<ResultMessage<T>> work)
		{
			EngineHost.Post(() => {
				ResultMessage<T> result = Application.internetReachability == NetworkReachability.NotReachable ? _Result(-1, default(T)) : work();
				if (callback != null) {
					callback(result);
				}
			}, responseDelay);
		}

		static ResultMessage<T> _Result<T>(int code, T data)
		{
			return new ResultMessage<T> { status = code == 0 ? 200 : code, code = code, message = code == 0 ? "OK" : "ERROR", data = data };
		}

		static GameCellDTO _Cell(string user, string slot)
		{
			string[] dates = _Read(user + slot + ".txt").Split('\n');
			byte[] data = File.ReadAllBytes(RootPath + user + slot + ".sav");
			return new GameCellDTO { gameCellId = slot, checksum = Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(), dateCreate = dates[0], dateUpdate = dates[1], status = "active" };
		}

		static string _Read(string name)
		{
			return File.Exists(RootPath + name) ? File.ReadAllText(RootPath + name) : null;
		}

		static int _ReadInt(string name)
		{
			string text = _Read(name);
			return text == null ? 0 : int.Parse(text);
		}

		static void _Write(string name, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(RootPath + name));
			File.WriteAllText(RootPath + name, text);
		}
	}
}
