// Stand-in for Unity's WWW and UnityWebRequest: real HTTP through HttpClient, file:// reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		volatile bool done;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			Task.Run(async () =>
			{
				try
				{
					Http.Response r = await Http.Send(url, postData == null ? "GET" : "POST", postData, headers);
					bytes = r.body;
					if (!r.success)
					{
						error = r.code + " " + r.reason;
					}
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				done = true;
			});
		}

		public bool isDone => done;
		public byte[] bytes { get; private set; } = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public string error { get; private set; }
		public override bool keepWaiting => !done;
	}

	// The request shared by WWW and UnityWebRequest.
	static class Http
	{
		static readonly HttpClient client = new HttpClient();

		public class Response
		{
			public int code;
			public string reason;
			public bool success;
			public byte[] body;
		}

		public static async Task<Response> Send(string url, string method, byte[] body, Dictionary<string, string> headers)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				// file:///abs and file:////abs both name /abs; file:///C:/x names C:/x.
				string path = url.Substring(7).TrimStart('/');
				path = Path.IsPathRooted(path) ? path : "/" + path;
				return new Response { code = 200, reason = "OK", success = true, body = await File.ReadAllBytesAsync(path) };
			}
			using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
			if (body != null)
			{
				request.Content = new ByteArrayContent(body);
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					// Content headers (Content-Type) are refused on the request and go on the content.
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
					{
						request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			using HttpResponseMessage response = await client.SendAsync(request);
			return new Response
			{
				code = (int)response.StatusCode,
				reason = response.ReasonPhrase,
				success = response.IsSuccessStatusCode,
				body = await response.Content.ReadAsByteArrayAsync(),
			};
		}
	}
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		volatile bool done;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string url)
		{
			return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone => done;
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public string error { get; private set; }

		public void SetRequestHeader(string name, string value)
		{
			headers[name] = value;
		}

		/// <summary>
		/// Unity throws InvalidOperationException when a request is sent a second time; this stub
		/// starts another send on every call.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
			// Results and done flags are written from a thread-pool task, so they can change
			// mid-frame; Unity applies a request's completion on its main thread.
			Task.Run(async () =>
			{
				try
				{
					Http.Response r = await Http.Send(url, method, uploadHandler?.data, headers);
					if (downloadHandler != null)
					{
						downloadHandler.data = r.body;
					}
					if (r.code >= 400)
					{
						isHttpError = true;
						error = "HTTP/1.1 " + r.code + " " + r.reason;
					}
				}
				catch (Exception e)
				{
					isNetworkError = true;
					error = e.Message;
				}
				done = true;
				operation.progress = 1f;
				operation.isDone = true;
			});
			return operation;
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public abstract class UploadHandler
	{
		public byte[] data { get; protected set; }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			this.data = data;
		}
	}

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text => data == null ? null : Encoding.UTF8.GetString(data);
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
