// Stand-in for UnityEngine.AssetBundle: a folder of files (a downloaded zip is unpacked into one); its objects are prefab descriptions, text assets or blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		static readonly Dictionary<string, Type> artTypes = new Dictionary<string, Type>
		{
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) },
			{ ".mat", typeof(Material) }, { ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
			{ ".ttf", typeof(Font) }, { ".fontsettings", typeof(Font) }, { ".anim", typeof(AnimationClip) },
		};

		readonly string folder;
		readonly bool temporary;
		readonly List<Object> loadedObjects = new List<Object>();

		internal AssetBundle(string folder, string bundleName, bool temporary)
		{
			this.folder = folder;
			this.temporary = temporary;
			name = bundleName;
		}

		// The main asset is the file named "main", else the one named like the bundle, else the only asset.
		public Object mainAsset
		{
			get
			{
				List<string> names = Files().Select(AssetName).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
				string main = names.FirstOrDefault(n => Same(n, "main")) ?? names.FirstOrDefault(n => Same(n, name)) ?? (names.Count == 1 ? names[0] : null);
				return main == null ? null : Load(main, typeof(Object));
			}
		}

		public Object Load(string name, Type type)
		{
			string file = Files().FirstOrDefault(f => Same(AssetName(f), name));
			Object o;
			if (file == null)
			{
				// Here a name that matches no file still gives a placeholder object. Unity's Load
				// returns null for an asset that is not in the bundle.
				o = AssetFiles.Placeholder(name, type);
			}
			else
			{
				o = AssetFiles.Load(Path.Combine(Path.GetDirectoryName(file), AssetName(file)), name, type);
				if (o == null)
				{
					o = AssetFiles.Placeholder(name, type == typeof(Object) && artTypes.TryGetValue(Path.GetExtension(file).ToLowerInvariant(), out Type art) ? art : type);
				}
			}
			if (o != null && !loadedObjects.Contains(o))
			{
				loadedObjects.Add(o);
			}
			return o;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest(Load(name, type));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in loadedObjects)
				{
					DestroyImmediate(o);
				}
			}
			loadedObjects.Clear();
			if (temporary && Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
			DestroyImmediate(this);
		}

		IEnumerable<string> Files()
		{
			return Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories) : Enumerable.Empty<string>();
		}

		static string AssetName(string file)
		{
			string fileName = Path.GetFileName(file);
			int dot = fileName.IndexOf('.');
			return dot < 0 ? fileName : fileName.Substring(0, dot);
		}

		static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		readonly Object loaded;

		internal AssetBundleRequest(Object asset)
		{
			loaded = asset;
			// LoadAsync has already run Load synchronously, so the request is marked done as soon
			// as it is built. In Unity the load runs in the background and the request finishes
			// later.
			SetDone();
		}

		public Object asset
		{
			get { return loaded; }
		}
	}
}
