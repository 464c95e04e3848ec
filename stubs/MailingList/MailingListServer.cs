// Stand-in for the mailing-list service's API: answers the list members POST on loopback (a new address is subscribed and kept, a repeated one gets an error body with a title); the host points WWW.Redirect at Url.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace MailingList
{
	public sealed class MailingListServer : IDisposable
	{
		const int MaxBody = 16 * 1024, MaxRequests = 1000;
		readonly HttpListener listener = new HttpListener();
		readonly Thread thread;
		readonly Dictionary<string, HashSet<string>> lists = new Dictionary<string, HashSet<string>>();

		// "http://<loopback>:<port>", for WWW.Redirect.
		public string Url { get; private set; }

		public MailingListServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://" + IPAddress.Loopback + ":" + port;
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		// Host side: the members of a list, as the service keeps them (lower case).
		public HashSet<string> Members(string listId)
		{
			lock (lists)
			{
				HashSet<string> members;
				if (!lists.TryGetValue(listId, out members))
					lists[listId] = members = new HashSet<string>();
				return members;
			}
		}

		public void Dispose()
		{
			listener.Close();
			thread.Join(2000);
		}

		void Serve()
		{
			// The loop stops after MaxRequests requests and closes the listener, so later calls
			// fail to connect; the service itself has no such cap.
			for (int served = 0; served < MaxRequests && listener.IsListening; served++)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				int status;
				string body;
				try { body = Answer(ctx.Request, out status); }
				catch (Exception) { status = 400; body = Error(400, "Invalid Resource", "The resource submitted could not be validated."); }
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json";
				try { ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); ctx.Response.Close(); }
				catch (Exception) { }
			}
			listener.Close();
		}

		string Answer(HttpListenerRequest req, out int status)
		{
			status = 404;
			Match m = Regex.Match(req.Url.AbsolutePath, "^/3\\.0/lists/([^/]+)/members/?$");
			if (!m.Success || req.HttpMethod != "POST")
				return Error(404, "Resource Not Found", "The requested resource could not be found.");
			string auth = req.Headers["Authorization"] ?? "";
			status = 401;
			// Any Basic credentials that contain a colon pass here; the service rejects API keys
			// it does not know.
			if (!auth.StartsWith("Basic ") || !Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6))).Contains(":"))
				return Error(401, "API Key Missing", "Your request did not include an API key.");
			char[] buf = new char[MaxBody];
			int n = new StreamReader(req.InputStream, Encoding.UTF8).ReadBlock(buf, 0, MaxBody);
			JsonElement json = JsonDocument.Parse(new string(buf, 0, n)).RootElement;
			string email = json.GetProperty("email_address").GetString() ?? "";
			status = 400;
			if (!Regex.IsMatch(email, "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$"))
				return Error(400, "Invalid Resource", "Please provide a valid email address.");
			HashSet<string> list = Members(m.Groups[1].Value);
			lock (list)
				if (!list.Add(email.ToLowerInvariant()))
					return Error(400, "Member Exists", email + " is already a list member.");
			status = 200;
			// The reply carries only the address, status and list id, far fewer fields than the
			// service returns for a member.
			return JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "email_address", email }, { "status", json.TryGetProperty("status", out JsonElement s) ? s.GetString() : "pending" }, { "list_id", m.Groups[1].Value } });
		}

		static string Error(int status, string title, string detail)
		{
			return JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "type", "about:blank" }, { "title", title }, { "status", status.ToString() }, { "detail", detail }, { "instance", Guid.NewGuid().ToString() } });
		}
	}
}
