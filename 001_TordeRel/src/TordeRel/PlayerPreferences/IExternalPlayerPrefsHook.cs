/*
 * A typed preferences hook with three operations: try-get with an out value, set, and a key check.
 */
namespace TordeRel
{
	public static partial class PlayerPreferences
	{
		public interface IExternalPlayerPrefsHook<T>
		{
			bool GetValue(string key, out T value);
			void SetValue(string key, T value);
			bool hasKey(string key);
		}
	}
}
