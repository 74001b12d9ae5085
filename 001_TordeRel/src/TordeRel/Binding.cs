/*
 * Holds the value a binding publishes. OnServiceChanged recomputes it through GetData and hands it
 * to UpdateData. UpdateData moves the change subscription to the new value, raises DataChanged and
 * then SetChanged. IsChanging is true only while those notifications run.
 */
using System;
using System.Collections.Generic;

namespace TordeRel
{
	// A binding publishes a value to its dependents. The value is computed by GetData whenever the
	// binding's own services change; a value that is itself observable forwards its changes too.
	public abstract class Binding<T> : InitializationBehaviour, IBinding<T>
	{
		private T data;
		private IDependencyObject observedData;
		private bool isChanging;

		public event OnBindingDataChanged<T> DataChanged;

		public T Data
		{
			get
			{
				return data;
			}
		}

		public bool IsBound
		{
			get
			{
				// For a value type T this is always true.
				return data != null;
			}
		}

		public bool IsChanging
		{
			get
			{
				return isChanging;
			}
		}

		protected abstract T GetData();

		protected override void OnServiceChanged()
		{
			base.OnServiceChanged();
			UpdateData(GetData());
		}

		protected override void OnDestroyEx()
		{
			base.OnDestroyEx();
			// Unsubscribes from the observed value, which would otherwise keep calling this
			// destroyed binding.
			Observe(null);
		}

		protected void UpdateData(T value)
		{
			// A value equal by the type's default comparer raises nothing, so recomputing the same
			// value stays silent.
			if (EqualityComparer<T>.Default.Equals(data, value))
				return;
			var before = data;
			data = value;
			Observe(value as IDependencyObject);
			isChanging = true;
			try
			{
				var h = DataChanged;
				if (h != null)
					h(before, value);
				SetChanged();
			}
			finally
			{
				// Reset in finally, so a throwing handler does not leave IsChanging stuck at true.
				isChanging = false;
			}
		}

		private void Observe(IDependencyObject value)
		{
			if (observedData != null)
				observedData.Changed -= OnDataChanged;
			observedData = value;
			if (observedData != null)
				observedData.Changed += OnDataChanged;
		}

		private void OnDataChanged(IDependencyObject changedData)
		{
			isChanging = true;
			try
			{
				SetChanged();
			}
			finally
			{
				isChanging = false;
			}
		}
	}
}
