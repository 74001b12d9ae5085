using TordeRel;
using UnityEngine;

/// <summary>
/// Class that stores the current state of the scene it is in. Attach the <see cref="SceneStateSetter"/> or set it manually.
/// </summary>
public class SceneState : MonoBehaviour
{
	public enum State
	{
		Undefined,
		MainMenu,
		Level,
		LoadingScene
	}

	/// <summary>
	/// Both start as LoadingScene, so before any setter runs, previousState equals state.
	/// </summary>
	State _state = State.LoadingScene;
	State _previousState = State.LoadingScene;
	/// <summary>
	/// Sets the state this scene is in. When it is changed, the current state will be saved in the previous state.
	/// </summary>
	/// <value>current state</value>
	public State state
	{
		get { return _state; }
		set 
		{
			// Assigning the same state again is ignored, so previousState keeps the state from
			// before the last real change.
			if (value != _state)
			{
				_previousState = _state;
				_state = value;
			}
		}
	}
	/// <summary>
	/// Gets the previous state.
	/// </summary>
	/// <value>previous state</value>
	public State previousState { get { return _previousState; } }
}
