// Stand-in for the game's servers: answers on loopback the endpoints the game calls, from what was posted and kept while it runs.
// Each area of the game adds its endpoints in a file of its own (a partial class with a Register* method called from Routes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class Request
	{
		public string Path;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		public byte[] Body = new byte[0];
		public string Field(string name, string fallback = "") { return Form.TryGetValue(name, out string v) ? v : fallback; }
	}

	public partial class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Func<Request, string>> routes = new Dictionary<string, Func<Request, string>>(StringComparer.OrdinalIgnoreCase);
		public readonly object Lock = new object();
		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		public Server() { Routes(); }

		readonly Dictionary<string, Func<Request, byte[]>> dataRoutes = new Dictionary<string, Func<Request, byte[]>>(StringComparer.OrdinalIgnoreCase);

		public void Route(string endpoint, Func<Request, string> handler) { routes[endpoint] = handler; }
		// An endpoint answering binary data (null: not found).
		public void RouteData(string endpoint, Func<Request, byte[]> handler) { dataRoutes[endpoint] = handler; }

		// Starts listening on 127.0.0.1; port 0 picks a free one.
		public Server Start(int port = 0)
		{
			Port = port == 0 ? FreePort() : port;
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(Loop);
			return this;
		}
		public void Stop() { try { listener.Stop(); } catch (ObjectDisposedException) { } }

		static int FreePort()
		{
			var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			bool handled = false;
			Raw(ctx, ctx.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last(), ref handled);
			if (handled) return;
			string answer = null; byte[] data = null; int status = 200;
			try
			{
				Request req = Read(ctx.Request);
				string endpoint = req.Path.TrimEnd('/').Split('/').Last();
				if (routes.TryGetValue(endpoint, out Func<Request, string> handler))
					lock (Lock) answer = handler(req);
				else if (dataRoutes.TryGetValue(endpoint, out Func<Request, byte[]> dataHandler))
				{
					lock (Lock) data = dataHandler(req);
					if (data == null) { status = 404; answer = "not found"; }
				}
				else { status = 404; answer = "unknown endpoint " + endpoint; }
			}
			catch (Exception ex) { status = 500; answer = ex.Message; }
			Console.WriteLine("server: " + ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> " + status);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = data != null ? "application/octet-stream" : "text/plain; charset=utf-8";
			data = data ?? Encoding.UTF8.GetBytes(answer ?? "");
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}

		static Request Read(HttpListenerRequest r)
		{
			var req = new Request { Path = r.Url.AbsolutePath };
			foreach (string k in r.QueryString.AllKeys) if (k != null) req.Form[k] = r.QueryString[k];
			using (var ms = new MemoryStream()) { r.InputStream.CopyTo(ms); req.Body = ms.ToArray(); }
			string type = r.ContentType ?? "";
			if (type.StartsWith("application/x-www-form-urlencoded"))
			{
				foreach (string pair in Encoding.UTF8.GetString(req.Body).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=', 2);
					req.Form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
				}
			}
			else if (type.StartsWith("multipart/form-data")) ReadMultipart(req, type);
			return req;
		}

		static void ReadMultipart(Request req, string type)
		{
			string boundary = "--" + type.Split("boundary=")[1].Trim('"');
			byte[] b = req.Body, sep = Encoding.ASCII.GetBytes(boundary);
			int pos = IndexOf(b, sep, 0);
			while (pos >= 0)
			{
				int headStart = pos + sep.Length + 2;
				int headEnd = IndexOf(b, Encoding.ASCII.GetBytes("\r\n\r\n"), headStart);
				if (headEnd < 0) break;
				int next = IndexOf(b, sep, headEnd);
				if (next < 0) break;
				string head = Encoding.UTF8.GetString(b, headStart, headEnd - headStart);
				byte[] content = b.Skip(headEnd + 4).Take(next - 2 - (headEnd + 4)).ToArray();
				string name = Between(head, "name=", ";", "\r\n").Trim('"');
				if (head.Contains("filename=")) req.Files[name] = content;
				else req.Form[name] = Encoding.UTF8.GetString(content);
				pos = next;
			}
		}
		static string Between(string s, string start, params string[] ends)
		{
			int i = s.IndexOf(start);
			if (i < 0) return "";
			i += start.Length;
			int j = ends.Select(e => s.IndexOf(e, i)).Where(x => x >= 0).DefaultIfEmpty(s.Length).Min();
			return s.Substring(i, j - i);
		}
		static int IndexOf(byte[] hay, byte[] needle, int from)
		{
			for (int i = from; i <= hay.Length - needle.Length; i++)
			{
				int k = 0;
				while (k < needle.Length && hay[i + k] == needle[k]) k++;
				if (k == needle.Length) return i;
			}
			return -1;
		}

		// An endpoint that answers the request itself (a WebSocket, binary data) sets handled.
		partial void Raw(HttpListenerContext ctx, string endpoint, ref bool handled);
		// Each area's file adds its endpoints here.
		partial void RegisterBoot();
		partial void RegisterGarage();
		partial void RegisterSocial();
		partial void RegisterMultiplayer();
		void Routes()
		{
			RegisterBoot();
			RegisterGarage();
			RegisterSocial();
			RegisterMultiplayer();
		}

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			var server = new Server().Start(port);
			Console.WriteLine("game server stand-in listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
