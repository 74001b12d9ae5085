/*
 * Base for objects that register with the tutorial under a name while enabled, so the tutorial can
 * ask them for a screen area and arrow direction. OnEnableEx subscribes and OnDisableEx
 * unsubscribes, while Set renames by unregistering under the old name and registering under the
 * new one. The base GetArea returns zero vectors and GetArrowDirection returns Auto, so subclasses
 * override both.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public abstract class TutorialHighlightable : InitializationBehaviour
{
	[HideInInspector]
	public bool isUiHighlight;

	private string _cachedName;
	private Tutorial tutorial;
	/// <summary>
	/// Keeps RegisterHighlight and UnregisterHighlight paired, so repeated enable or disable calls
	/// never register twice or unregister something that isn't registered.
	/// </summary>
	private bool _isSubscribed;

	protected override IEnumerable AwakeEx()
	{
		return WaitAll(
			base.AwakeEx(),
			GetService(out tutorial));
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		Subscribe();
	}

	protected override void OnDisableEx()
	{
		Unsubscribe();

		base.OnDisableEx();
	}

	/// <summary>
	/// Passing the current name does nothing. Passing null or an empty name unregisters and leaves
	/// the object unregistered until a real name is set.
	/// </summary>
	protected void Set(string name = null)
	{
		if(name != _cachedName)
		{
			Unsubscribe();
			_cachedName = name;
			Subscribe();
		}
	}

	void Subscribe()
	{
		// Without a name nothing is registered, which is the state before the first Set.
		if(!_isSubscribed && !string.IsNullOrEmpty(_cachedName))
		{
			_isSubscribed = true;
			tutorial.RegisterHighlight(_cachedName, this);
		}
	}

	void Unsubscribe()
	{
		// Runs before _cachedName changes in Set, so the tutorial is told the old name that the
		// object was registered under.
		if(_isSubscribed)
		{
			_isSubscribed = false;
			tutorial.UnregisterHighlight(_cachedName, this);
		}
	}

	public virtual void GetArea(out Vector2 center, out Vector2 size, out Vector2 arrowFocusSize)
	{
		center = Vector2.zero;
		size = Vector2.zero;
		arrowFocusSize = Vector2.zero;
	}

	public virtual TutorialHighlight.ArrowDirections GetArrowDirection()
	{
		return TutorialHighlight.ArrowDirections.Auto;
	}
}
