// Stand-in for the Unity engine's player loop (no Unity equivalent as a type): object registry, messages, frames, scenes and quit, driven by the host program or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		sealed class Messages
		{
			public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
		}

		sealed class PendingInvoke
		{
			public MonoBehaviour Target;
			public string Method;
			public double Time;
		}

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
		static readonly Dictionary<Type, RequireComponent[]> s_Required = new Dictionary<Type, RequireComponent[]>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_InvokeMethods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static readonly string[] s_DefaultLayers = new string[32];
		static string s_PersistentDataPath;

		public static readonly string[] LayerNames = new string[32];
		public static readonly List<Action> FixedStepHooks = new List<Action>();
		public static readonly List<Action> FrameHooks = new List<Action>();
		public static readonly List<string> OpenedUrls = new List<string>();
		// The texts the last frame's OnGUI calls drew as labels, buttons and fields.
		public static readonly List<string> GuiTexts = new List<string>();

		static EngineHost()
		{
			string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
				"Vehicle", "VehicleWheel", "Cargo", "Construction Plane", "DyingTurret", "Broken_Link_HQ", "Broken_Link_LQ", "Link_No_Collision",
				"Intact_Link_Track", "LevelObjectSurface", "Portal2D", "Lethal", "Sticky", "Normal", "SlideWall" };
			Array.Copy(names, s_DefaultLayers, names.Length);
			Array.Copy(s_DefaultLayers, LayerNames, 32);
		}

		/// <summary>
		/// Each frame advances game time by this fixed amount, whereas Unity uses the real time
		/// elapsed since the last frame.
		/// </summary>
		public static float FrameDeltaTime { get; set; } = 1f / 60f;
		public static bool QuitRequested { get; internal set; }
		public static bool InFrame { get; private set; }
		public static bool LogToConsole { get; set; } = true;
		public static string ProductName { get; set; } = "Game";
		public static string CompanyName { get; set; } = "DefaultCompany";

		public static string PersistentDataPath
		{
			// When no path is set, this uses the local application data folder, which on Windows
			// is AppData\Local, while Unity uses AppData\LocalLow there.
			get { return s_PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), CompanyName, ProductName); }
			set { s_PersistentDataPath = value; PlayerPrefs.Unload(); }
		}

		public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }
		public static void LoadScene(int buildIndex) { SceneManager.LoadScene(buildIndex); }
		public static void LoadScene(string name) { SceneManager.LoadScene(name); }

		// A GameObject outside every scene, as a prefab asset is: it is never active in the hierarchy, gets no messages and is not found by searches; Instantiate clones it into the active scene.
		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

		public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }
		public static void RegisterAssetBundle(string fileName, params Object[] assets) { AssetBundle.Register(fileName, assets); }

		// The player clicks the GUI button with this text: the first such button drawn in the next frame's OnGUI reports the click.
		public static void ClickGuiButton(string text) { GUI.s_Click = text; }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static int RunUntilQuit(int maxFrames)
		{
			int frames = 0;
			while (!QuitRequested && frames < maxFrames) { RunFrame(); frames++; }
			if (QuitRequested)
			{
				foreach (MonoBehaviour mb in LiveReceivers()) Send(mb, Table(mb).OnApplicationQuit);
				PlayerPrefs.Save();
			}
			return frames;
		}

		public static void SendApplicationPause(bool paused)
		{
			object[] args = { paused };
			foreach (MonoBehaviour mb in LiveReceivers()) Send(mb, Table(mb).OnApplicationPause, args);
		}

		public static void SendApplicationFocus(bool focused)
		{
			object[] args = { focused };
			foreach (MonoBehaviour mb in LiveReceivers()) Send(mb, Table(mb).OnApplicationFocus, args);
		}

		public static void RunFrame()
		{
			InFrame = true;
			try
			{
				Time.BeginFrame(FrameDeltaTime);
				Input.BeginFrame();
				RunStarts();
				while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-9)
				{
					Time.s_FixedTime += Time.fixedDeltaTime;
					Time.s_InFixedStep = true;
					try
					{
						RunMessage(m => m.FixedUpdate);
						foreach (Action hook in FixedStepHooks.ToArray()) Call(hook);
						CoroutineScheduler.Run(CoroutineScheduler.Phase.FixedUpdate);
					}
					finally { Time.s_InFixedStep = false; }
				}
				RunStarts();
				RunMessage(m => m.Update);
				RunInvokes();
				CoroutineScheduler.Run(CoroutineScheduler.Phase.Update);
				foreach (Action hook in FrameHooks.ToArray()) Call(hook);
				RunMessage(m => m.LateUpdate);
				GuiTexts.Clear();
				// OnGUI is sent once per frame here, whereas Unity calls it several times per
				// frame, once for each GUI event such as layout and repaint.
				RunMessage(m => m.OnGUI);
				GUI.s_Click = null;
				CoroutineScheduler.Run(CoroutineScheduler.Phase.EndOfFrame);
				RunPendingDestroys();
				SceneManager.RunPendingLoads();
				s_GameObjects.RemoveAll(go => go.m_Destroyed);
				s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			}
			finally { InFrame = false; }
		}

		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null) Call(() => DestroyNow(go));
			foreach (GameObject go in s_GameObjects) go.m_Destroyed = true;
			foreach (MonoBehaviour mb in s_Behaviours) mb.m_Destroyed = true;
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroy.Clear();
			s_Invokes.Clear();
			FixedStepHooks.Clear();
			FrameHooks.Clear();
			GuiTexts.Clear();
			GUI.s_Click = null;
			Array.Copy(s_DefaultLayers, LayerNames, 32);
			CoroutineScheduler.Reset();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Physics2D.Reset();
			Resources.Reset();
			PlayerPrefs.Unload();
			Application.Reset();
			QuitRequested = false;
			FrameDeltaTime = 1f / 60f;
		}

		static void Call(Action hook)
		{
			try { hook(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Registry

		internal static void Register(GameObject go) { s_GameObjects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			int count = s_GameObjects.Count;
			for (int i = 0; i < count; i++)
				if (!s_GameObjects[i].m_Destroyed) yield return s_GameObjects[i];
		}

		static List<MonoBehaviour> LiveReceivers()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in s_Behaviours)
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) list.Add(mb);
			return list;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			bool wantGameObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in LiveGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (wantGameObjects) result.Add(go);
				else
					foreach (Component c in go.m_Components)
						if (type.IsInstanceOfType(c) && !c.m_Destroyed) result.Add(c);
				if (firstOnly && result.Count > 0) break;
			}
			return result;
		}

		internal static IEnumerable<GameObject> RootsOfScene(int handle)
		{
			foreach (GameObject go in LiveGameObjects())
				if (go.transform.m_Parent == null && go.m_SceneHandle == handle) yield return go;
		}

		internal static RequireComponent[] RequiredComponents(Type t)
		{
			RequireComponent[] req;
			if (!s_Required.TryGetValue(t, out req))
				s_Required[t] = req = (RequireComponent[])t.GetCustomAttributes(typeof(RequireComponent), true);
			return req;
		}

		// Messages

		static Messages Table(MonoBehaviour mb) { return Table(mb.GetType()); }

		static Messages Table(Type type)
		{
			Messages m;
			if (s_Messages.TryGetValue(type, out m)) return m;
			Type[] none = Type.EmptyTypes, flag = { typeof(bool) };
			m = new Messages
			{
				Awake = Find(type, "Awake", none), OnEnable = Find(type, "OnEnable", none), Start = Find(type, "Start", none),
				Update = Find(type, "Update", none), FixedUpdate = Find(type, "FixedUpdate", none), LateUpdate = Find(type, "LateUpdate", none), OnGUI = Find(type, "OnGUI", none),
				OnDisable = Find(type, "OnDisable", none), OnDestroy = Find(type, "OnDestroy", none),
				OnApplicationPause = Find(type, "OnApplicationPause", flag), OnApplicationFocus = Find(type, "OnApplicationFocus", flag),
				OnApplicationQuit = Find(type, "OnApplicationQuit", none)
			};
			s_Messages[type] = m;
			return m;
		}

		static MethodInfo Find(Type type, string name, Type[] args)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, flags, null, args, null);
				if (m != null) return m;
			}
			return null;
		}

		internal static void SendMessage(object target, string name)
		{
			Messages m = Table(target.GetType());
			MethodInfo method = name == "Awake" ? m.Awake : name == "OnEnable" ? m.OnEnable : name == "OnDisable" ? m.OnDisable : name == "OnDestroy" ? m.OnDestroy : null;
			Send(target, method);
		}

		static object Send(object target, MethodInfo method, object[] args = null)
		{
			if (method == null) return null;
			try { return method.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
			return null;
		}

		static void RunStarts()
		{
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
				mb.m_Started = true;
				System.Collections.IEnumerator routine = Send(mb, Table(mb).Start) as System.Collections.IEnumerator;
				if (routine != null && !mb.m_Destroyed) mb.StartCoroutine(routine);
			}
		}

		static void RunMessage(Func<Messages, MethodInfo> select)
		{
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed) continue;
				Send(mb, select(Table(mb)));
			}
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Send(mb, Table(mb).Awake);
			}
			if (mb.m_Destroyed || !mb.m_Enabled || mb.m_EnableCalled || !mb.m_GameObject.activeInHierarchy) return;
			mb.m_EnableCalled = true;
			Send(mb, Table(mb).OnEnable);
		}

		static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (stopCoroutines) CoroutineScheduler.StopAll(mb);
			if (!mb.m_EnableCalled) return;
			mb.m_EnableCalled = false;
			Send(mb, Table(mb).OnDisable);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_Awoken || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) Activate(mb);
			else Deactivate(mb, false);
		}

		internal static void PropagateActivation(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (active != go.activeInHierarchy) return;
				if (active) Activate(mb);
				else Deactivate(mb, true);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && !child.m_Destroyed) PropagateActivation(child.m_GameObject, active);
		}

		// Invoke

		internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay)
		{
			s_Invokes.Add(new PendingInvoke { Target = target, Method = method, Time = Time.s_Time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			s_Invokes.RemoveAll(p => p.Target == (object)target && (method == null || p.Method == method));
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke p in s_Invokes.ToArray())
			{
				if (p.Target.m_Destroyed) { s_Invokes.Remove(p); continue; }
				if (p.Time > Time.s_Time || !s_Invokes.Remove(p)) continue;
				KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(p.Target.GetType(), p.Method);
				MethodInfo m;
				if (!s_InvokeMethods.TryGetValue(key, out m)) s_InvokeMethods[key] = m = Find(key.Key, p.Method, Type.EmptyTypes);
				if (m == null) Debug.LogError("Trying to Invoke method: " + key.Key.Name + "." + p.Method + " couldn't be called.");
				else Send(p.Target, m);
			}
		}

		// Destruction

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
		}

		static void RunPendingDestroys()
		{
			if (s_PendingDestroy.Count == 0) return;
			List<Object> due = new List<Object>();
			s_PendingDestroy.RemoveAll(p =>
			{
				if (p.Value > Time.s_Time + 1e-9) return false;
				due.Add(p.Key);
				return true;
			});
			foreach (Object obj in due) DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if (c == null)
			{
				SendMessage(obj, "OnDisable");
				SendMessage(obj, "OnDestroy");
				obj.m_Destroyed = true;
				return;
			}
			if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (c.m_GameObject.m_Destroying) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				if (mb.m_Awoken) Send(mb, Table(mb).OnDestroy);
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroying) return;
			if (go.activeInHierarchy)
			{
				go.m_ActiveSelf = false;
				PropagateActivation(go, false);
				go.m_ActiveSelf = true;
			}
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree) g.m_Destroying = true;
			foreach (GameObject g in tree)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					CoroutineScheduler.StopAll(mb);
					if (mb.m_Awoken) Send(mb, Table(mb).OnDestroy);
				}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
				g.m_Destroyed = true;
			}
			Transform t = go.transform;
			if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children) CollectTree(child.m_GameObject, tree);
		}
	}
}
