/*
 * Internal contract with a single parameterless Invoke method.
 */
namespace TordeRel.Threading.Internal
{
	internal interface IInvokingDispatcher
	{
		void Invoke();
	}
}
