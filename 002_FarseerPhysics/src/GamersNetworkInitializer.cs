using System.Collections;
using TordeRel;
using TordeRel.GamersNetwork;
using UnityEngine;

/// <summary>
/// Starts GamersNetwork on awake and wires its login and logout events while enabled.
/// </summary>
public class GamersNetworkInitializer : InitializationBehaviour
{
	private const string registryKey = "CallGamersNetworkInitialisationOnStartup";

	private enum State
	{
		Undefined,
		Start,
		DontStart
	}

	public bool initAtFirstStart;

	protected override IEnumerable AwakeEx()
	{
		// Runs before the base awake steps.
		GamersNetwork.Initialize();
		yield return base.AwakeEx();
	}

	private void InitializeOnAndroid()
	{
		bool flag = false;
		// PlayerPrefs.GetInt returns 0 for a missing key, which casts to Undefined. The stored int
		// is cast straight to State, so the enum's numeric order must not change.
		State state = (State)PlayerPrefs.GetInt(registryKey);
		Debug.Log("GamersNetworkInstantiation: state = " + state);
		// Negative stored values are also treated as undefined.
		if (state <= State.Undefined)
		{
			if (initAtFirstStart)
			{
				flag = true;
				PlayerPrefs.SetInt(registryKey, 2);
			}
			else
			{
				flag = false;
			}
		}
		else
		{
			switch (state)
			{
			case State.Start:
				flag = true;
				break;
			case State.DontStart:
				flag = false;
				break;
			}
		}
		if (flag)
		{
			GamersNetwork.Initialize();
		}
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		// Handlers are attached only if the singleton already exists, which keeps the Instance
		// getter from running too early.
		if ((bool)SingletonMonoBehaviour<GamersNetwork>.DoesInstanceExist())
		{
			SingletonMonoBehaviour<GamersNetwork>.Instance.OnPlayerAuthenticated += OnPlayerLoggedIn;
			SingletonMonoBehaviour<GamersNetwork>.Instance.OnPlayerLoggedOut += OnPlayerLoggedOut;
		}
	}

	/// <summary>
	/// Handlers are removed before the base disable.
	/// </summary>
	protected override void OnDisableEx()
	{
		if ((bool)SingletonMonoBehaviour<GamersNetwork>.DoesInstanceExist())
		{
			SingletonMonoBehaviour<GamersNetwork>.Instance.OnPlayerAuthenticated -= OnPlayerLoggedIn;
			SingletonMonoBehaviour<GamersNetwork>.Instance.OnPlayerLoggedOut -= OnPlayerLoggedOut;
		}
		base.OnDisableEx();
	}

	private void OnPlayerLoggedOut()
	{
	}

	private void OnPlayerLoggedIn()
	{
	}

	private void _OnAuthenticationFailed(string error)
	{
	}

	public void OnGamersNetworkButtonClicked()
	{
	}
}
