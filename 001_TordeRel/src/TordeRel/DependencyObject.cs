using System;

namespace TordeRel
{
	// Plain observable data: SetChanged tells every dependent that the data changed.
	public class DependencyObject : IDependencyObject
	{
		public event Action<IDependencyObject> Changed;

		public int DependencyDepth
		{
			get
			{
				return 0;
			}
		}

		public void SetChanged()
		{
			var h = Changed;
			if (h != null)
				h(this);
		}
	}
}
