// Stand-in for UnityEngine.WWW, WWWForm and AssetBundle: file:// and http(s):// fetches done at construction; a bundle wraps the bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient();

		public readonly string url;
		/// <summary>
		/// These are fixed at done, because the constructor blocks until the whole response is
		/// read. Unity's WWW downloads in the background and updates isDone and progress as it
		/// goes.
		/// </summary>
		public readonly bool isDone = true;
		public readonly float progress = 1f;
		public readonly string error;
		public readonly byte[] bytes;
		AssetBundle bundle;

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		// With a form the request is a POST of its fields, else a GET.
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				if(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					bytes = File.ReadAllBytes(url.Substring("file://".Length));
				else if(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
					if(form != null)
						request.Content = new FormUrlEncodedContent(form.fields);
					using(HttpResponseMessage response = client.Send(request))
					{
						bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if(!response.IsSuccessStatusCode)
							error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				else
					error = "<url> malformed";
			}
			catch(Exception e)
			{
				error = e.Message;
			}
			if(bytes == null)
				bytes = new byte[0];
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// The version is ignored and nothing is cached, so each call fetches again. Unity's
			// version keeps the bundle in a cache keyed by URL and version, and reuses it.
			return new WWW(url);
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// Null when the fetch failed, as in the engine.
		public AssetBundle assetBundle
		{
			get
			{
				if(bundle == null && error == null)
					bundle = new AssetBundle(bytes, Path.GetFileNameWithoutExtension(url.Split('?')[0]));
				return bundle;
			}
		}

		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}
	}

	public class AssetBundle : Object
	{
		byte[] data;
		string assetName;
		Object main;

		internal AssetBundle(byte[] bytes, string assetName)
		{
			data = bytes;
			this.assetName = assetName;
		}

		// A RIFF/WAVE file gives an AudioClip, anything else a TextAsset; named after the fetched file.
		public Object mainAsset
		{
			get
			{
				if(main == null && data != null)
				{
					main = (Object)ReadWave(data) ?? new TextAsset(data);
					main.name = assetName;
				}
				return main;
			}
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if(unloadAllLoadedObjects && main != null)
				Destroy(main);
			main = null;
			data = null;
		}

		static AudioClip ReadWave(byte[] b)
		{
			if(b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
				return null;
			int channels = 0, rate = 0, blockAlign = 0;
			for(int pos = 12; pos + 8 <= b.Length; )
			{
				string id = Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4);
				if(size < 0 || size > b.Length - pos - 8)
					size = b.Length - pos - 8;
				if(id == "fmt " && pos + 24 <= b.Length)
				{
					channels = BitConverter.ToInt16(b, pos + 10);
					rate = BitConverter.ToInt32(b, pos + 12);
					blockAlign = BitConverter.ToInt16(b, pos + 20);
				}
				else if(id == "data" && blockAlign > 0)
					return AudioClip.Create("", size / blockAlign, channels, rate);
				pos += 8 + size + (size & 1);
			}
			return null;
		}
	}
}
