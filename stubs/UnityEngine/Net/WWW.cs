// Stand-in for UnityEngine.WWW: real HTTP through one HttpClient on a background task, file:// read from disk; a coroutine yielding it waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly string address;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] result = new byte[0];
		string failure;
		string folder;
		AssetBundle bundle;
		volatile float loaded;
		volatile bool done;

		public WWW(string url) : this(url, null, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null)
		{
		}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFolder)
		{
			address = url;
			Task.Run(() => Run(postData, headers, cacheFolder));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, null, Caching.FolderFor(url, version));
		}

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return done ? 1f : loaded; }
		}

		public string error
		{
			get { return done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return done ? result : new byte[0]; }
		}

		public int size
		{
			get { return bytes.Length; }
		}

		public string text
		{
			get { return done ? Encoding.UTF8.GetString(result).TrimStart('\uFEFF') : ""; }
		}

		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G';
				// No pixels are decoded here. Only a PNG's size is read from its header, as the
				// big-endian width at byte 16 and height at byte 20. JPG or any other data gives a
				// blank 8x8 texture, whereas Unity decodes both PNG and JPG images.
				return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!done || failure != null)
				{
					return null;
				}
				if (ReferenceEquals(bundle, null))
				{
					bool temporary = false;
					if (folder == null && IsZip(result))
					{
						folder = Path.Combine(Application.temporaryCachePath, "Bundles", Guid.NewGuid().ToString("N"));
						ZipFile.ExtractToDirectory(new MemoryStream(result), folder);
						temporary = true;
					}
					if (folder == null)
					{
						Debug.LogError("The asset bundle '" + address + "' can't be loaded: it is neither a folder nor a zip of files.");
						return null;
					}
					bundle = new AssetBundle(folder, NameFromUrl(address), temporary);
				}
				return bundle;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
		}

		internal override bool KeepWaiting
		{
			get { return !done; }
		}

		internal static string NameFromUrl(string url)
		{
			string path = url.Split('?')[0];
			string last = path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
			int dot = last.IndexOf('.');
			return dot < 0 ? last : last.Substring(0, dot);
		}

		static bool IsZip(byte[] b)
		{
			return b.Length >= 4 && b[0] == (byte)'P' && b[1] == (byte)'K' && (b[2] == 3 || b[2] == 5);
		}

		static int BigEndian(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers, string cacheFolder)
		{
			try
			{
				if (cacheFolder != null && Directory.Exists(cacheFolder))
				{
					folder = cacheFolder;
				}
				else if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					ReadFile();
				}
				else
				{
					await Download(postData, headers);
				}
				if (cacheFolder != null && folder == null && failure == null && IsZip(result))
				{
					Store(cacheFolder);
				}
			}
			catch (OperationCanceledException) when (cancel.IsCancellationRequested)
			{
				failure = "aborted";
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		void ReadFile()
		{
			string path = Uri.UnescapeDataString(address.Substring("file://".Length)).TrimStart('/');
			if (!(path.Length > 1 && path[1] == ':'))
			{
				path = "/" + path;
			}
			if (Directory.Exists(path))
			{
				folder = path;
			}
			else if (File.Exists(path))
			{
				result = File.ReadAllBytes(path);
			}
			else
			{
				failure = "Couldn't open file " + path;
			}
		}

		async Task Download(byte[] postData, Dictionary<string, string> headers)
		{
			using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address))
			{
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
						{
							request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
				{
					long length = response.Content.Headers.ContentLength ?? 0;
					MemoryStream buffer = new MemoryStream();
					byte[] chunk = new byte[81920];
					int n;
					while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
					{
						buffer.Write(chunk, 0, n);
						if (length > 0)
						{
							loaded = Math.Min(0.99f, (float)buffer.Length / length);
						}
					}
					result = buffer.ToArray();
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
					}
				}
			}
		}

		void Store(string cacheFolder)
		{
			string unpacking = cacheFolder + "." + Guid.NewGuid().ToString("N");
			ZipFile.ExtractToDirectory(new MemoryStream(result), unpacking);
			try
			{
				Directory.Move(unpacking, cacheFolder);
			}
			catch (IOException) when (Directory.Exists(cacheFolder))
			{
				Directory.Delete(unpacking, true);
			}
			folder = cacheFolder;
		}
	}
}
