// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement): scenes the host registers with the code that builds their objects.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		public int handle { get { return m_Handle; } }
		public string name { get { return SceneManager.NameOf(m_Handle); } }
		/// <summary>
		/// Handles here are the registration order plus one, so the build index is handle minus 1:
		/// the second scene registered has handle 2 and build index 1. Unity keeps handles and
		/// build indices apart.
		/// </summary>
		public int buildIndex { get { return m_Handle > 0 ? m_Handle - 1 : -1; } }
		public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }
		public bool IsValid() { return m_Handle > 0 && m_Handle <= SceneManager.sceneCountInBuildSettings; }

		public GameObject[] GetRootGameObjects() { return new List<GameObject>(EngineHost.RootsOfScene(m_Handle)).ToArray(); }

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public class SceneManager
	{
		internal const int DontDestroyOnLoadHandle = -1;
		internal const int AssetHandle = -2;

		sealed class SceneData
		{
			public string Name;
			public Action Build;
			public bool Loaded;
		}

		sealed class PendingLoad
		{
			public int Handle;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
			public int Frame;
		}

		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static int s_Active;
		static int s_Building = int.MinValue;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static int TargetHandle { get { return s_Building != int.MinValue ? s_Building : s_Active; } }

		internal static void Register(string name, Action build) { s_Scenes.Add(new SceneData { Name = name, Build = build }); }

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Pending.Clear();
			s_Active = 0;
			s_Building = int.MinValue;
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}

		internal static string NameOf(int handle) { return handle > 0 && handle <= s_Scenes.Count ? s_Scenes[handle - 1].Name : handle == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : ""; }
		internal static bool IsLoaded(int handle) { return handle > 0 && handle <= s_Scenes.Count ? s_Scenes[handle - 1].Loaded : handle == DontDestroyOnLoadHandle || (handle == 0 && s_Active == 0); }

		public static int sceneCount
		{
			get
			{
				int n = 0;
				foreach (SceneData s in s_Scenes) if (s.Loaded) n++;
				return Math.Max(n, 1);
			}
		}

		public static int sceneCountInBuildSettings { get { return s_Scenes.Count; } }

		public static Scene GetActiveScene() { return new Scene(s_Active); }

		public static Scene GetSceneByName(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
				if (s_Scenes[i].Loaded && s_Scenes[i].Name == name) return new Scene(i + 1);
			return new Scene(0);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(buildIndex >= 0 && buildIndex < s_Scenes.Count && s_Scenes[buildIndex].Loaded ? buildIndex + 1 : 0); }

		static int HandleOf(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
				if (s_Scenes[i].Name == name || s_Scenes[i].Name.EndsWith("/" + name)) return i + 1;
			return 0;
		}

		static int Check(int handle, string what)
		{
			if (handle <= 0 || handle > s_Scenes.Count)
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return handle > 0 && handle <= s_Scenes.Count ? handle : 0;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Request(Check(HandleOf(sceneName), sceneName), mode, null); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Request(Check(sceneBuildIndex + 1, sceneBuildIndex.ToString()), mode, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			int handle = Check(HandleOf(sceneName), sceneName);
			return handle == 0 ? null : Request(handle, mode, new AsyncOperation());
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			int handle = Check(sceneBuildIndex + 1, sceneBuildIndex.ToString());
			return handle == 0 ? null : Request(handle, mode, new AsyncOperation());
		}

		static AsyncOperation Request(int handle, LoadSceneMode mode, AsyncOperation op)
		{
			if (handle == 0) return null;
			// Outside a frame, and when no scene is being built, a plain LoadScene loads at once,
			// whereas Unity finishes it in the next frame. Inside a frame, during a build, or for
			// any async call, the load waits in s_Pending for RunPendingLoads.
			if (op == null && !EngineHost.InFrame && s_Building == int.MinValue) { Load(handle, mode); return null; }
			s_Pending.Add(new PendingLoad { Handle = handle, Mode = mode, Operation = op, Frame = Time.frameCount });
			return op;
		}

		internal static void RunPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				PendingLoad p = s_Pending[0];
				if (p.Operation != null)
				{
					if (p.Frame >= Time.frameCount) return;
					if (!p.Operation.allowSceneActivation) { p.Operation.progress = 0.9f; return; }
				}
				s_Pending.RemoveAt(0);
				Load(p.Handle, p.Mode);
				if (p.Operation != null) p.Operation.Complete();
			}
		}

		static void Load(int handle, LoadSceneMode mode)
		{
			SceneData data = s_Scenes[handle - 1];
			Scene previous = new Scene(s_Active);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in new List<GameObject>(EngineHost.LiveGameObjects()))
					if (go.transform.parent == null && go.m_SceneHandle != DontDestroyOnLoadHandle && go.m_SceneHandle != AssetHandle) EngineHost.DestroyNow(go);
				List<Scene> unloaded = new List<Scene>();
				for (int i = 0; i < s_Scenes.Count; i++)
					if (s_Scenes[i].Loaded) { s_Scenes[i].Loaded = false; unloaded.Add(new Scene(i + 1)); }
				foreach (Scene s in unloaded)
					if (sceneUnloaded != null) sceneUnloaded(s);
				s_Active = handle;
				Time.s_LevelLoadTime = Time.s_Time;
			}
			data.Loaded = true;
			s_Building = handle;
			// Scene content comes from the Build delegate the host registered, not from a scene
			// asset. While it runs, TargetHandle reports this scene's handle.
			try { if (data.Build != null) data.Build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Building = int.MinValue; }
			try
			{
				if (mode == LoadSceneMode.Single && activeSceneChanged != null) activeSceneChanged(previous, new Scene(handle));
				if (sceneLoaded != null) sceneLoaded(new Scene(handle), mode);
			}
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
