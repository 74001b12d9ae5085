/*
 * Each OnGUI frame finds all live MonoBehaviours and collects their members carrying one of the
 * three cheat attributes through a per-type cache. It then reads, writes or calls those members by
 * reflection through an Entry pairing the component with the member. Drawing runs twice per frame
 * with a fresh Cursor at the same origin, once for layout and once for rendering. Rows are
 * allocated in both passes, so the positions match.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TordeRel.CheatGui
{
	// Debug window listing the members of the live components marked displayable, invokable or with
	// custom content. Enabling the component shows it.
	public class CheatGui : SingletonMonoBehaviour<CheatGui>
	{
		public struct Entry
		{
			public Component component;
			public MemberInfo member;
		}

		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static float buttonHeight = 30f;
		public static float lineHeight = 20f;
		public static GUIStyle buttonStyle = new GUIStyle();
		public static GUIStyle labelStyle = new GUIStyle();

		/// <summary>
		/// Keyed by the component type together with the attribute type, so each pair is scanned by
		/// reflection once and reused every frame.
		/// </summary>
		private static readonly Dictionary<KeyValuePair<Type, Type>, MemberInfo[]> marked = new Dictionary<KeyValuePair<Type, Type>, MemberInfo[]>();

		public static List<Entry> FindEntries(Type attributeType)
		{
			var entries = new List<Entry>();
			var components = FindObjectsOfType<MonoBehaviour>();
			for (int i = 0; i < components.Length; i++)
			{
				var members = MarkedMembers(components[i].GetType(), attributeType);
				for (int m = 0; m < members.Length; m++)
					entries.Add(new Entry { component = components[i], member = members[m] });
			}
			return entries;
		}

		// The members of a type that carry the attribute, looked up once per type.
		private static MemberInfo[] MarkedMembers(Type type, Type attributeType)
		{
			var key = new KeyValuePair<Type, Type>(type, attributeType);
			MemberInfo[] members;
			if (!marked.TryGetValue(key, out members))
				marked[key] = members = Array.FindAll(type.GetMembers(Members), m => m.IsDefined(attributeType, true));
			return members;
		}

		public static object GetValue(Entry entry)
		{
			var field = entry.member as FieldInfo;
			if (field != null)
				return field.GetValue(entry.component);
			var property = entry.member as PropertyInfo;
			// A write-only property reads as null.
			return property != null && property.CanRead ? property.GetValue(entry.component, null) : null;
		}

		public static void SetValue(Entry entry, object value)
		{
			var field = entry.member as FieldInfo;
			if (field != null)
				field.SetValue(entry.component, value);
			var property = entry.member as PropertyInfo;
			// GetSetMethod(true) also accepts a private setter.
			if (property != null && property.GetSetMethod(true) != null)
				property.SetValue(entry.component, value, null);
		}

		public static void Invoke(Entry entry)
		{
			((MethodInfo)entry.member).Invoke(entry.component, null);
		}

		private void OnGUI()
		{
			Draw(new Cursor(10f, 10f, 300f), false);
			Draw(new Cursor(10f, 10f, 300f), true);
		}

		private Cursor Draw(Cursor cursor, bool isRenderPass)
		{
			foreach (var entry in FindEntries(typeof(CheatGuiDisplayableAttribute)))
			{
				// Taking the first element relies on the entry having been found by this same
				// attribute.
				var attribute = (CheatGuiDisplayableAttribute)entry.member.GetCustomAttributes(typeof(CheatGuiDisplayableAttribute), true)[0];
				var value = GetValue(entry);
				var rect = cursor.Allocate(lineHeight);
				// The row is taken before this check, so a member with showGetter false still
				// occupies blank space.
				if (!isRenderPass || !attribute.showGetter)
					continue;
				var text = entry.component.GetType().Name + "." + entry.member.Name + " = " + value;
				// Only bool members get a button, and a click writes the negated value, so each
				// click toggles it.
				if (attribute.showSetter && value is bool)
				{
					if (GUI.Button(rect, text, buttonStyle))
						SetValue(entry, !(bool)value);
				}
				else
					GUI.Label(rect, text, labelStyle);
			}
			foreach (var entry in FindEntries(typeof(CheatGuiInvokableAttribute)))
			{
				var rect = cursor.Allocate(buttonHeight);
				if (isRenderPass && GUI.Button(rect, entry.component.GetType().Name + "." + entry.member.Name + "()", buttonStyle))
					Invoke(entry);
			}
			foreach (var entry in FindEntries(typeof(CheatGuiCustomContentAttribute)))
			{
				var method = (MethodInfo)entry.member;
				// A two-parameter method is told which pass this is, while a one-parameter method
				// is called in both passes alike. Either one returns the cursor for the rows that
				// follow.
				var arguments = method.GetParameters().Length == 2 ? new object[] { cursor, isRenderPass } : new object[] { cursor };
				cursor = (Cursor)method.Invoke(entry.component, arguments);
			}
			return cursor;
		}
	}
}
