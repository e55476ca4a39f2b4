// Stand-in for UnityEngine.Screen and SystemInfo: a fixed portrait phone screen and a fixed device description.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static float dpi { get { return 326f; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Host Device"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }

		// Stable for this machine: a hash of its name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes("CrazyTower:" + Environment.MachineName));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}
}
