// Stand-in for the game's server: HTTP on 127.0.0.1 (routing, files under the CDN address) and the program that starts it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		private static readonly JsonSerializerOptions readable = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		// An 8x8 transparent PNG: every book image (cover, preview, loading, banner).
		private static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAYAAADED76LAAAAE0lEQVR42mP4//8/Az7MMDIUAAADdb9BN237hgAAAABJRU5ErkJggg==");

		private readonly HttpListener listener = new HttpListener();
		private readonly string dataFolder;
		private readonly Rules rules;

		public string Url { get; }

		// port 0 takes a free loopback port.
		public Server(string dataFolder, int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			this.dataFolder = dataFolder;
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			rules = new Rules(dataFolder, Url);
		}

		public void Start()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		// One request at a time, so the rules need no locks.
		private void Serve()
		{
			while (true)
			{
				var context = listener.GetContext();
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.WriteLine("[Server] " + context.Request.Url.AbsolutePath + " failed: " + e.Message);
					try
					{
						context.Response.StatusCode = 500;
						context.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var path = request.Url.AbsolutePath.Trim('/');
			byte[] bytes = null;
			string type = "application/json", result;
			if (path.StartsWith("bundles/"))
			{
				var file = Path.Combine(dataFolder, "bundles", Path.GetFileName(path));
				if (File.Exists(file)) bytes = File.ReadAllBytes(file);
				result = bytes != null ? "200" : "404";
			}
			else if (path.EndsWith(".png") || path.EndsWith(".jpg"))
			{
				bytes = blankPng;
				type = "image/png";
				result = "200";
			}
			else
			{
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				var reply = rules.Handle(path, request.QueryString, request.Headers["access-token"], body);
				if (reply != null)
				{
					var json = new JsonObject { ["msg"] = reply.msg };
					if (reply.data != null) json["data"] = reply.data;
					bytes = Encoding.UTF8.GetBytes(json.ToJsonString(readable));
				}
				result = reply != null ? reply.msg : "404";
			}
			Console.WriteLine("[Server] " + request.HttpMethod + " /" + path + " -> " + result);
			var response = context.Response;
			response.StatusCode = bytes != null ? 200 : 404;
			response.ContentType = type;
			if (bytes != null)
			{
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			response.Close();
		}
	}

	public static class Program
	{
		// dotnet run --project stubs/GameServer -- [--port N] [--data DIR]   (default port 5080)
		public static void Main(string[] args)
		{
			int port = 5080;
			string data = Path.Combine(AppContext.BaseDirectory, "data");
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--data") data = args[i + 1];
			}
			var server = new Server(data, port);
			server.Start();
			Console.WriteLine("[Server] listening on " + server.Url + " with data from " + data);
			new ManualResetEvent(false).WaitOne();
		}
	}
}
