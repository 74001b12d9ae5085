using UnityEngine;

// A reference to a component of a pooled object that reads as null once the object is destroyed or
// has gone back to its pool, so a handle to a reused object is not taken for the live one.
public class PoolableReference<T> where T : Component
{
	private T _component;
	private int _usageCount;

	public PoolableReference()
	{
	}

	public PoolableReference(T componentOfReference)
	{
		Set(componentOfReference);
	}

	public T Get()
	{
		if (_component == null)
		{
			return null;
		}
		if (ObjectPoolController.GetUsageCount(_component.gameObject) != _usageCount)
		{
			_component = null;
		}
		return _component;
	}

	public void Set(T componentOfReference)
	{
		_component = componentOfReference;
		_usageCount = componentOfReference != null ? ObjectPoolController.GetUsageCount(componentOfReference.gameObject) : 0;
	}
}
