/*
 * Keeps handler delegates in a list that Invoke walks by index. A counter of running invocations
 * decides whether Remove deletes an entry at once or leaves a null hole, and the outermost
 * invocation compacts the holes when it ends. The three action classes differ only in delegate
 * arity.
 */
using System;
using System.Collections.Generic;

// Multicast handler lists invoked without allocating. Handlers are added and removed with += and -=;
// a handler removed while the list is being invoked is skipped and dropped afterwards.
public abstract class CSActionHandlers<THandler> where THandler : class
{
	/// <summary>
	/// Cached once, so compacting allocates no new delegate.
	/// </summary>
	private static readonly Predicate<THandler> isRemoved = h => h == null;
	protected readonly List<THandler> handlers;
	/// <summary>
	/// Depth of nested Invoke calls, so a handler may invoke the same action again.
	/// </summary>
	private int invoking;

	protected CSActionHandlers(int capacity)
	{
		handlers = new List<THandler>(capacity);
	}

	protected void Add(THandler handler)
	{
		// Null handlers are ignored.
		if (handler != null)
			handlers.Add(handler);
	}

	protected void Remove(THandler handler)
	{
		// Takes the last matching entry, so for a handler added twice the later copy is removed.
		int index = handlers.LastIndexOf(handler);
		if (index < 0)
			return;
		// While invoking, nulling the entry keeps indexes stable, so the running loop neither
		// skips nor repeats a handler.
		if (invoking > 0)
			handlers[index] = null;
		else
			handlers.RemoveAt(index);
	}

	protected void BeginInvoke()
	{
		invoking++;
	}

	protected void EndInvoke()
	{
		// Only the outermost invocation compacts, since inner loops still index into the list.
		if (--invoking == 0)
			handlers.RemoveAll(isRemoved);
	}
}

public class CSAction : CSActionHandlers<Action>
{
	public CSAction() : this(4) { }
	public CSAction(int capacity) : base(capacity) { }

	/// <summary>
	/// Both operators change this instance and return it, so a += h leaves every holder of the
	/// action seeing the change.
	/// </summary>
	public static CSAction operator +(CSAction action, Action handler) { action.Add(handler); return action; }
	public static CSAction operator -(CSAction action, Action handler) { action.Remove(handler); return action; }

	public void Invoke()
	{
		BeginInvoke();
		try
		{
			// Count is read on each pass, so a handler added during Invoke runs in the same pass.
			for (int i = 0; i < handlers.Count; i++)
			{
				var handler = handlers[i];
				if (handler != null)
					handler();
			}
		}
		finally
		{
			// Runs in finally, so a throwing handler still lowers the depth; later handlers in
			// that pass are not called.
			EndInvoke();
		}
	}
}

public class CSAction<T> : CSActionHandlers<Action<T>>
{
	public CSAction() : this(4) { }
	public CSAction(int capacity) : base(capacity) { }

	public static CSAction<T> operator +(CSAction<T> action, Action<T> handler) { action.Add(handler); return action; }
	public static CSAction<T> operator -(CSAction<T> action, Action<T> handler) { action.Remove(handler); return action; }

	public void Invoke(T arg)
	{
		BeginInvoke();
		try
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				var handler = handlers[i];
				if (handler != null)
					handler(arg);
			}
		}
		finally
		{
			EndInvoke();
		}
	}
}

public class CSAction<T1, T2> : CSActionHandlers<Action<T1, T2>>
{
	public CSAction() : this(4) { }
	public CSAction(int capacity) : base(capacity) { }

	public static CSAction<T1, T2> operator +(CSAction<T1, T2> action, Action<T1, T2> handler) { action.Add(handler); return action; }
	public static CSAction<T1, T2> operator -(CSAction<T1, T2> action, Action<T1, T2> handler) { action.Remove(handler); return action; }

	public void Invoke(T1 arg1, T2 arg2)
	{
		BeginInvoke();
		try
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				var handler = handlers[i];
				if (handler != null)
					handler(arg1, arg2);
			}
		}
		finally
		{
			EndInvoke();
		}
	}
}
