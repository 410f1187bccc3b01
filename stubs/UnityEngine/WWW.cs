// Stands in for the Unity engine: WWW downloads and WWWForm post bodies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate }) { Timeout = TimeSpan.FromSeconds(60) };

		public string url { get; private set; }
		byte[] data = new byte[0];
		string failure;
		long received;
		long length = -1;
		volatile bool done;
		AssetBundle bundle;

		// Main assets the host gives bundles by file name (the contents of a missing bundle).
		public static readonly Dictionary<string, Object> HostedMainAssets = new Dictionary<string, Object>();

		public WWW(string url)
		{
			this.url = url;
			Task.Run(Fetch);
		}

		// Downloads every time; nothing is cached.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage answer = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
				{
					length = answer.Content.Headers.ContentLength ?? -1;
					MemoryStream memory = new MemoryStream();
					using (Stream stream = await answer.Content.ReadAsStreamAsync())
					{
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							memory.Write(buffer, 0, n);
							received += n;
						}
					}
					data = memory.ToArray();
					if (!answer.IsSuccessStatusCode) failure = (int)answer.StatusCode + " " + answer.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }

		public float progress
		{
			get { return done ? 1f : (length > 0 ? (float)received / length : 0f); }
		}

		// Null on success.
		public string error { get { return done ? failure : null; } }

		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// Drops the downloaded bytes.
		public void Dispose() { data = new byte[0]; }

		// A new texture decoded from the bytes on each read.
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		// A placeholder bundle whose main asset is the hosted one or a blank object, or null when the download failed.
		public AssetBundle assetBundle
		{
			get
			{
				if (!done || failure != null) return null;
				if (bundle == null)
				{
					// The main asset stays out of the scene, as a prefab would.
					string name = Path.GetFileNameWithoutExtension(url);
					Object hosted;
					if (HostedMainAssets.TryGetValue(name, out hosted)) return bundle = new AssetBundle { mainAsset = hosted };
					GameObject asset = new GameObject(name);
					EngineHost.objects.Remove(asset);
					bundle = new AssetBundle { mainAsset = asset };
				}
				return bundle;
			}
		}
	}

	public class WWWForm
	{
		// Fields in the order added; fileName is null for a plain field.
		List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
		List<string> fileNames = new List<string>();
		List<string> mimeTypes = new List<string>();
		bool binary;
		string boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? "")));
			fileNames.Add(null);
			mimeTypes.Add("text/plain; charset=utf-8");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
			fileNames.Add(fileName ?? fieldName + ".dat");
			mimeTypes.Add(mimeType ?? "application/octet-stream");
			binary = true;
		}

		// Multipart once binary data was added, url-encoded otherwise.
		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = binary ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream body = new MemoryStream();
				for (int i = 0; i < fields.Count; i++)
				{
					if (!binary)
					{
						Write(body, (i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].Value)));
						continue;
					}
					Write(body, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\""
						+ (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : "") + "\r\nContent-Type: " + mimeTypes[i] + "\r\n\r\n");
					body.Write(fields[i].Value, 0, fields[i].Value.Length);
					Write(body, "\r\n");
				}
				if (binary) Write(body, "--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}

		static void Write(Stream stream, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			stream.Write(b, 0, b.Length);
		}
	}
}
