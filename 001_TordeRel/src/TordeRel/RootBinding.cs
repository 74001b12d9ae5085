namespace TordeRel
{
	// The root of a binding chain: code pushes the value in with SetImmediate.
	public class RootBinding<T> : Binding<T>
	{
		private T value;

		public T get
		{
			get
			{
				return Data;
			}
		}

		public void SetImmediate(T value)
		{
			this.value = value;
			UpdateData(value);
		}

		protected override T GetData()
		{
			return value;
		}
	}
}
