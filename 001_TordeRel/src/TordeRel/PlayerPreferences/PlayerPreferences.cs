/*
 * Each subclass binds a key and a default to one PlayerPrefs type, and reads give the default
 * until the key exists. A non-null static hook takes over both reads and writes. Each closed
 * generic type has its own static field, so one hook covers every preference of that value type,
 * such as all Bool instances.
 */
using UnityEngine;

namespace TordeRel
{
	// Typed preferences kept in the engine's PlayerPrefs, or in the hook of their type when one is set.
	public static partial class PlayerPreferences
	{
		public abstract class Preference<T>
		{
			/// <summary>
			/// Shared by all preferences with the same T; while it is set, value never reads or
			/// writes PlayerPrefs.
			/// </summary>
			public static IExternalPlayerPrefsHook<T> hook;

			private readonly string key;
			private readonly T defaultValue;

			protected Preference(string key, T defaultValue)
			{
				this.key = key;
				this.defaultValue = defaultValue;
			}

			public T value
			{
				get
				{
					T stored;
					if (hook != null)
						return hook.GetValue(key, out stored) ? stored : defaultValue;
					return PlayerPrefs.HasKey(key) ? Read(key) : defaultValue;
				}
				set
				{
					if (hook != null)
					{
						hook.SetValue(key, value);
						return;
					}
					Write(key, value);
					// Saves on every write instead of waiting for the engine to flush PlayerPrefs.
					PlayerPrefs.Save();
				}
			}

			protected abstract T Read(string key);
			protected abstract void Write(string key, T value);
		}

		public class Bool : Preference<bool>
		{
			public Bool(string key, bool defaultValue) : base(key, defaultValue) { }
			/// <summary>
			/// Stored as an int, so any nonzero value reads back as true.
			/// </summary>
			protected override bool Read(string key) { return PlayerPrefs.GetInt(key) != 0; }
			protected override void Write(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
		}

		public class Int : Preference<int>
		{
			public Int(string key, int defaultValue) : base(key, defaultValue) { }
			protected override int Read(string key) { return PlayerPrefs.GetInt(key); }
			protected override void Write(string key, int value) { PlayerPrefs.SetInt(key, value); }
		}

		public class Float : Preference<float>
		{
			public Float(string key, float defaultValue) : base(key, defaultValue) { }
			protected override float Read(string key) { return PlayerPrefs.GetFloat(key); }
			protected override void Write(string key, float value) { PlayerPrefs.SetFloat(key, value); }
		}

		public class String : Preference<string>
		{
			public String(string key, string defaultValue) : base(key, defaultValue) { }
			protected override string Read(string key) { return PlayerPrefs.GetString(key); }
			protected override void Write(string key, string value) { PlayerPrefs.SetString(key, value); }
		}
	}
}
