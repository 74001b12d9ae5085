/*
 * Abstracts static calls on a Java class: a typed call without arguments and a void call with
 * arguments.
 */
namespace Facebook.Unity.Mobile.Android
{
	internal interface IAndroidJavaClass
	{
		T CallStatic<T>(string methodName);
		void CallStatic(string methodName, params object[] args);
	}
}
