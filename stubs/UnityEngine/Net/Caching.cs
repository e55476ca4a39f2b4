// Stand-in for UnityEngine.Caching: bundles fetched by WWW.LoadFromCacheOrDownload stay unpacked in <data folder>/Cache, one folder per url and version.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		static string Root
		{
			get { return Path.Combine(Application.persistentDataPath, "Cache"); }
		}

		// The query part of the url is left out: the patch code appends a random number to every request.
		internal static string FolderFor(string url, int version)
		{
			string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url.Split('?')[0]))).Substring(0, 16);
			return Path.Combine(Root, WWW.NameFromUrl(url) + "_" + hash, version.ToString());
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Root))
			{
				Directory.Delete(Root, true);
			}
			return true;
		}

		public static bool IsVersionCached(string url, int version)
		{
			return Directory.Exists(FolderFor(url, version));
		}
	}
}
