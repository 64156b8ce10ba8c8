// Stand-in for the Unity engine: WWW downloads over HttpClient, polled by the frames (yield return www waits until isDone).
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
		static readonly HttpClient client = new HttpClient();
		readonly string address;
		// As in Unity, a download is seen done only from the frame after the one that started it.
		readonly int startFrame = Engine.frameCount;
		volatile bool finished;
		volatile float progressValue;
		byte[] data;
		string errorText;
		Texture2D textureValue;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			address = url;
			Task.Run(() => Download(postData, headers));
		}

		async Task Download(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (address.StartsWith("file://"))
					data = File.ReadAllBytes(new Uri(address).LocalPath);
				else
				{
					var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
					using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
					{
						var total = response.Content.Headers.ContentLength ?? 0;
						var buffer = new MemoryStream();
						using (var stream = await response.Content.ReadAsStreamAsync())
						{
							var chunk = new byte[16384];
							int n;
							while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
							{
								buffer.Write(chunk, 0, n);
								if (total > 0) progressValue = Math.Min(0.99f, (float)buffer.Length / total);
							}
						}
						data = buffer.ToArray();
						if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception)
			{
				data = new byte[0];
				errorText = "Cannot connect to destination host";
			}
			progressValue = 1;
			finished = true;
		}

		bool done { get { return finished && Engine.frameCount > startFrame; } }

		public override bool keepWaiting { get { return !done; } }

		public bool isDone { get { return done; } }

		public float progress { get { return progressValue; } }

		public string error { get { return done ? errorText : null; } }

		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public string text
		{
			get
			{
				if (!done) return "";
				var s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		// A blank texture of the image's size (from a PNG header; the server sends PNG), else 2x2.
		public Texture2D texture
		{
			get
			{
				if (textureValue != null || !done) return textureValue;
				int w = 2, h = 2;
				var b = data;
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				{
					w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
					h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				}
				textureValue = new Texture2D(w, h) { name = address };
				return textureValue;
			}
		}
	}
}
