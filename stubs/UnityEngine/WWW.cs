// Stands in for the engine's UnityEngine.WWW: a GET of an http(s) or file: URL, started by the
// constructor and finished in the background while a coroutine waits on it (HttpClient honours
// the HTTP_PROXY/HTTPS_PROXY environment variables).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly Task<byte[]> m_task;

		public WWW(string url)
		{
			m_task = Fetch(url);
		}

		private static Task<byte[]> Fetch(string url)
		{
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.LocalPath : url.Substring(7);
				return Task.Run(() => File.ReadAllBytes(path));
			}
			return Task.Run(async () =>
			{
				using (HttpResponseMessage response = await s_client.GetAsync(url).ConfigureAwait(false))
				{
					if (!response.IsSuccessStatusCode)
						throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
					return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				}
			});
		}

		public bool isDone { get { return m_task.IsCompleted; } }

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
