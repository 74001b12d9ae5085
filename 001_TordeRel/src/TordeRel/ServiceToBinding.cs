using System.Collections;

namespace TordeRel
{
	// Publishes a value taken from a service as a binding.
	public abstract class ServiceToBinding<TService, TData> : Binding<TData>
	{
		private TService source;

		protected override IEnumerable AwakeEx()
		{
			return WaitAll(base.AwakeEx(), GetService(out source));
		}

		protected override TData GetData()
		{
			return source == null ? default(TData) : GetData(source);
		}

		protected abstract TData GetData(TService source);
	}
}
