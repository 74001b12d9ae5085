// Stand-in for the Unity engine's GameObject (UnityEngine): components, activation, layer, tag and search by name or tag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>(4);
		internal bool m_ActiveSelf = true;
		internal bool m_Destroying;
		internal int m_SceneHandle;
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asPrefab)
		{
			this.name = name;
			m_SceneHandle = asPrefab ? SceneManager.AssetHandle : SceneManager.TargetHandle;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineHost.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here with no range check, whereas Unity only keeps layers 0 to 31 and
		/// reports an error for any other value.
		/// </summary>
		public int layer { get; set; }
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public Scene scene { get { return new Scene(m_Transform.root.gameObject.m_SceneHandle); } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; ; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf) return false;
					if (t.m_Parent == null) return t.m_GameObject.m_SceneHandle != SceneManager.AssetHandle;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) EngineHost.PropagateActivation(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }

		internal Component AddComponentInternal(Type componentType, bool runMessages)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
				return m_Transform;
			}
			if (runMessages)
				foreach (RequireComponent req in EngineHost.RequiredComponents(componentType))
					foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
						if (t != null && GetComponent(t) == null) AddComponentInternal(t, true);
			Component c;
			try { c = (Component)Activator.CreateInstance(componentType, true); }
			catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				EngineHost.RegisterBehaviour(mb);
				if (runMessages && activeInHierarchy) EngineHost.Activate(mb);
			}
			return c;
		}

		void ReplaceTransform(Transform t)
		{
			Transform old = m_Transform;
			t.m_GameObject = this;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
			t.m_Children.AddRange(old.m_Children);
			foreach (Transform child in t.m_Children) child.m_Parent = t;
			m_Components[0] = t;
			m_Transform = t;
			old.m_Destroyed = true;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (m_Components[i] is T) return (T)(object)m_Components[i];
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (type.IsInstanceOfType(m_Components[i])) return m_Components[i];
			return null;
		}

		public T[] GetComponents<T>() { return Convert<T>(Collect(typeof(T), 0, true, false)); }
		public Component[] GetComponents(Type type) { return Collect(type, 0, true, false).ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return First<T>(Collect(typeof(T), 1, includeInactive, true)); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return First<Component>(Collect(type, 1, includeInactive, true)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Convert<T>(Collect(typeof(T), 1, includeInactive, false)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, 1, includeInactive, false).ToArray(); }
		public T GetComponentInParent<T>() { return First<T>(Collect(typeof(T), -1, false, true)); }
		public Component GetComponentInParent(Type type) { return First<Component>(Collect(type, -1, false, true)); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Convert<T>(Collect(typeof(T), -1, includeInactive, false)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return Collect(type, -1, includeInactive, false).ToArray(); }

		static T First<T>(List<Component> list) { return list.Count > 0 ? (T)(object)list[0] : default(T); }

		static T[] Convert<T>(List<Component> list)
		{
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		// direction: 0 = this object only, 1 = this object and its children depth first, -1 = this object and its parents.
		List<Component> Collect(Type type, int direction, bool includeInactive, bool firstOnly)
		{
			List<Component> list = new List<Component>();
			if (direction >= 0) CollectDown(this, type, direction > 0, includeInactive, firstOnly, list);
			else
				for (Transform t = m_Transform; t != null && !(firstOnly && list.Count > 0); t = t.m_Parent)
					if (includeInactive || t.m_GameObject.activeInHierarchy) t.m_GameObject.CollectOwn(type, firstOnly, list);
			return list;
		}

		static void CollectDown(GameObject go, Type type, bool recurse, bool includeInactive, bool firstOnly, List<Component> list)
		{
			if (recurse && !includeInactive && !go.activeInHierarchy) return;
			go.CollectOwn(type, firstOnly, list);
			if (!recurse) return;
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count && !(firstOnly && list.Count > 0); i++)
				CollectDown(children[i].m_GameObject, type, true, includeInactive, firstOnly, list);
		}

		void CollectOwn(Type type, bool firstOnly, List<Component> list)
		{
			for (int i = 0; i < m_Components.Count; i++)
			{
				if (!type.IsInstanceOfType(m_Components[i])) continue;
				list.Add(m_Components[i]);
				if (firstOnly) return;
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0) { if (go.name == name) return go; continue; }
				string path = name.TrimStart('/');
				if (name.StartsWith("/") && go.m_Transform.m_Parent != null) continue;
				int slash = path.IndexOf('/');
				if (go.name != path.Substring(0, slash)) continue;
				Transform found = go.m_Transform.Find(path.Substring(slash + 1));
				if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// A tag that is not defined gives null in this stub, which keeps no list of defined tags,
		/// unlike Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, while Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
