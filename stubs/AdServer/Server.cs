// Stand-in for the game's ad server: the in-house ad list, its videos and the user details, over HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace AdServer
{
	public sealed class Server : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly List<string> userDetails = new List<string>();

		public string Url { get; }

		// Query strings of the user details received so far (a copy, safe to read from any thread).
		public List<string> UserDetails
		{
			get
			{
				lock (userDetails)
				{
					return new List<string>(userDetails);
				}
			}
		}

		public Server(int port, string folder = null)
		{
			this.folder = folder ?? AppContext.BaseDirectory;
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			string path = context.Request.Url.AbsolutePath;
			string query = Uri.UnescapeDataString(context.Request.Url.Query.TrimStart('?'));
			byte[] body = null;
			string type = "application/json";
			if (path == "/ads")
			{
				body = Encoding.UTF8.GetBytes(File.ReadAllText(Path.Combine(folder, "ads.json")).Replace("{server}", Url));
			}
			else if (path.StartsWith("/videos/"))
			{
				string file = Path.Combine(folder, "videos", Path.GetFileName(path));
				if (File.Exists(file))
				{
					body = File.ReadAllBytes(file);
					type = "video/mp4";
				}
			}
			else if (path == "/json" && context.Request.QueryString["action"] == "user_details")
			{
				Console.WriteLine("user details: " + query);
				lock (userDetails)
				{
					userDetails.Add(query);
				}
				body = Encoding.UTF8.GetBytes("{\"status\":\"ok\"}");
			}
			if (body == null)
			{
				response.StatusCode = 404;
				body = Encoding.UTF8.GetBytes("not found");
				type = "text/plain";
			}
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
