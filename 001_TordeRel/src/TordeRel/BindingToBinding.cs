using System.Collections;

namespace TordeRel
{
	// Maps the value of an upstream binding to a value of another type.
	public abstract class BindingToBinding<TSource, TData> : Binding<TData>
	{
		private IBinding<TSource> source;

		protected override IEnumerable AwakeEx()
		{
			return WaitAll(base.AwakeEx(), GetService(out source));
		}

		protected override TData GetData()
		{
			return source != null && source.IsBound ? GetData(source.Data) : default(TData);
		}

		protected abstract TData GetData(TSource source);
	}
}
