// Stands in for the engine's UnityEngine.WWW: an HTTP GET, started by the constructor and
// finished in the background while a coroutine waits on it. It goes through the proxy that the
// HTTP_PROXY environment variable names when the request is made.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		/// <summary>A client per proxy address ("" for none).</summary>
		private static readonly Dictionary<string, HttpClient> s_clients = new Dictionary<string, HttpClient>();

		private readonly Task<byte[]> m_task;

		public WWW(string url)
		{
			HttpClient client = Client();
			m_task = Task.Run(async () =>
			{
				using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
				{
					if (!response.IsSuccessStatusCode)
						throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
					return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				}
			});
		}

		private static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? string.Empty;
			HttpClient client;
			if (!s_clients.TryGetValue(proxy, out client))
			{
				HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy.Length > 0 };
				if (proxy.Length > 0) handler.Proxy = new WebProxy(proxy);
				client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
				s_clients[proxy] = client;
			}
			return client;
		}

		/// <summary>A frame of the engine lasts about 0.02 s of real time, while the download goes on:
		/// asking waits up to that long for it.</summary>
		public bool isDone
		{
			get
			{
				if (!m_task.IsCompleted) ((IAsyncResult)m_task).AsyncWaitHandle.WaitOne(20);
				return m_task.IsCompleted;
			}
		}

		/// <summary>Null while running or on success; the failure's message otherwise.</summary>
		public string error
		{
			get
			{
				if (!m_task.IsCompleted || m_task.Status == TaskStatus.RanToCompletion) return null;
				Exception e = m_task.Exception != null ? m_task.Exception.GetBaseException() : null;
				return e != null ? e.Message : "Cancelled";
			}
		}

		public byte[] bytes
		{
			get { return m_task.Status == TaskStatus.RanToCompletion ? m_task.Result : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}
	}
}
