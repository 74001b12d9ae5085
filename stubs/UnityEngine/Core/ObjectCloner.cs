// Stand-in for the Unity engine's object instantiation (UnityEngine): copies serialized state of objects and GameObject hierarchies, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies the public and SerializeField fields of user types, skipping readonly, NonSerialized,
	/// delegate and dictionary fields and stopping at depth 10. References to objects inside the
	/// copied hierarchy are remapped through one shared map, and references to anything outside it
	/// are kept.
	/// </summary>
	internal static class ObjectCloner
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (source == null)
			{
				Object copy = (Object)CreateInstance(original.GetType());
				copy.EnsureInstanceID();
				CopyFields(original, copy, 0, map);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { EngineHost.SendMessage(copy, "Awake"); EngineHost.SendMessage(copy, "OnEnable"); }
				return copy;
			}
			GameObject root = CreateTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from == null) continue;
				CopyFields(from, pair.Value, 0, map);
				Behaviour b = from as Behaviour;
				if (b != null) ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
			}
			Transform t = root.transform;
			if (parent != null) t.SetParent(parent, worldSpace);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			root.m_ActiveSelf = source.m_ActiveSelf;
			if (root.activeInHierarchy) EngineHost.PropagateActivation(root, true);
			return map[original];
		}

		static GameObject CreateTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = parent == null ? false : source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			foreach (Component c in source.m_Components)
				if (!(c is Transform)) map[c] = go.AddComponentInternal(c.GetType(), false);
			Transform st = source.transform;
			if (st is RectTransform) go.AddComponentInternal(typeof(RectTransform), false);
			Transform t = go.transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Transform child in st.m_Children) CreateTree(child.m_GameObject, t, map);
			return go;
		}

		static object CreateInstance(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		static bool IsEngineType(Type t)
		{
			string ns = t.Namespace;
			return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro");
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
		}

		static bool IsDictionary(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>); }

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || IsDictionary(f.FieldType))) continue;
					list.Add(f);
				}
			}
			s_Fields[type] = fields = list.ToArray();
			return fields;
		}

		static void CopyFields(object from, object to, int depth, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object value;
				if (CloneValue(f.GetValue(from), depth, map, out value)) f.SetValue(to, value);
			}
		}

		static bool CloneValue(object v, int depth, Dictionary<Object, Object> map, out object result)
		{
			result = v;
			// A null field stays null in the copy, whereas Unity's serializer fills a null field
			// of a plain serializable class with a new default instance.
			if (v == null || v is string) return true;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is decimal) return true;
			if (depth >= MaxDepth || v is Delegate) return false;
			Array array = v as Array;
			if (array != null)
			{
				if (array.Rank != 1) return false;
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object e;
					if (!CloneValue(array.GetValue(i), depth + 1, map, out e)) return false;
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e;
					if (!CloneValue(item, depth + 1, map, out e)) return false;
					copy.Add(e);
				}
				result = copy;
				return true;
			}
			if (IsDictionary(t))
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry entry in (IDictionary)v)
				{
					object key, value;
					if (!CloneValue(entry.Key, depth + 1, map, out key) || !CloneValue(entry.Value, depth + 1, map, out value)) return false;
					copy[key] = value;
				}
				result = copy;
				return true;
			}
			bool system = t.Namespace != null && t.Namespace.StartsWith("System");
			if (t.IsValueType)
			{
				if (system || IsEngineType(t)) return true;
				object box = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, box, depth + 1, map);
				result = box;
				return true;
			}
			if (system || !(IsEngineType(t) || t.IsSerializable)) return false;
			// The copy keeps the runtime type of the value, whereas Unity, without
			// SerializeReference, rebuilds a serializable class as the field's declared type.
			object instance = CreateInstance(t);
			CopyFields(v, instance, depth + 1, map);
			result = instance;
			return true;
		}
	}
}
