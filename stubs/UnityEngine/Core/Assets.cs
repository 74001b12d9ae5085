// Stand-in for the Unity engine's asset types (UnityEngine): ScriptableObject, TextAsset, Resources and AssetBundle, with assets the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		protected ScriptableObject() { }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineHost.SendMessage(so, "Awake");
			EngineHost.SendMessage(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

		public override string ToString() { return text; }
	}

	public sealed class Resources
	{
		static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

		internal static void Reset()
		{
			s_Assets.Clear();
			AssetBundle.s_Bundles.Clear();
		}

		internal static void Register(string path, Object asset) { s_Assets.Add(new KeyValuePair<string, Object>(path, asset)); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (KeyValuePair<string, Object> pair in s_Assets)
				if (pair.Key == path && systemTypeInstance.IsInstanceOfType(pair.Value) && pair.Value) return pair.Value;
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (KeyValuePair<string, Object> pair in s_Assets)
				if ((path.Length == 0 || pair.Key == path || pair.Key.StartsWith(path.TrimEnd('/') + "/")) && pair.Value is T && pair.Value) list.Add((T)pair.Value);
			return list.ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineHost.FindObjects(typeof(T), true, false)) list.Add((T)o);
			foreach (KeyValuePair<string, Object> pair in s_Assets)
				if (pair.Value is T && pair.Value && !list.Contains((T)pair.Value)) list.Add((T)pair.Value);
			return list.ToArray();
		}

		/// <summary>
		/// Completes at once and unloads nothing in this stub, while Unity frees unused assets over
		/// time.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public class AssetBundle : Object
	{
		internal static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);

		Object[] m_Assets;
		bool m_Loaded;

		AssetBundle() { }

		internal static void Register(string fileName, Object[] assets)
		{
			s_Bundles[fileName] = new AssetBundle { name = fileName, m_Assets = assets };
		}

		public static AssetBundle LoadFromFile(string path)
		{
			AssetBundle bundle;
			// Only the file name is used here, to find a bundle the host registered, while Unity
			// reads the file at the given path.
			if (!s_Bundles.TryGetValue(Path.GetFileName(path), out bundle) || bundle.m_Loaded)
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			bundle.m_Loaded = true;
			bundle.m_Destroyed = false;
			return bundle;
		}

		/// <summary>
		/// The request is already done when it is returned here, whereas Unity loads the bundle in
		/// the background.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
			request.Complete();
			return request;
		}

		public Object LoadAsset(string name, Type type)
		{
			foreach (Object o in m_Assets)
				if (o && type.IsInstanceOfType(o) && string.Equals(o.name, Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase)) return o;
			return null;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			AssetBundleRequest request = new AssetBundleRequest { asset = LoadAsset(name, typeof(T)) };
			request.Complete();
			return request;
		}

		public Object[] LoadAllAssets() { return (Object[])m_Assets.Clone(); }

		public string[] GetAllAssetNames()
		{
			string[] names = new string[m_Assets.Length];
			// Gives lowercased object names in this stub, while Unity returns the lowercased asset
			// paths.
			for (int i = 0; i < names.Length; i++) names[i] = m_Assets[i].name.ToLowerInvariant();
			return names;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Loaded = false;
			m_Destroyed = true;
			if (unloadAllLoadedObjects)
				foreach (Object o in m_Assets) if (o) EngineHost.DestroyNow(o);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
