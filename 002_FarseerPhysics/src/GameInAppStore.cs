using TordeRel;
using TordeRel.InAppStore;
using UnityEngine;

/// <summary>
/// Store component that sets tax settings, picks an implementation and refreshes product info after
/// a long pause.
/// </summary>
public class GameInAppStore : InAppStore
{
	public const string debugCurrencyCode = "D";

	public bool useDebugImplementation;

	public string googleBillingKey;

	private const float minimalPauseTimeToTriggerItemInfoUpdate = 180f;

	private float realTimeSinceStartupWhenTabbedOut = -1f;

	/// <summary>
	/// Tax settings are applied before Initialize so they are already in place when the
	/// implementation is created.
	/// </summary>
	private void Start()
	{
		SetTaxSettings(TaxSettings.CreateTaxSettingsForEUSeller(19f));
		Initialize();
	}

	/// <summary>
	/// Every branch except disabled ends in the CSV debug implementation.
	/// </summary>
	protected override void _CreateImplementation()
	{
		if (disabled)
		{
			_implementation = new DisabledInAppStoreImplementation();
			// The disabled implementation is initialized with no store reference.
			_implementation.Initialize(null);
		}
		else if (useDebugImplementation)
		{
			InitializeDebugImplementation();
		}
		else if (Application.isEditor)
		{
			InitializeDebugImplementation();
		}
		else
		{
			InitializeDebugImplementation();
		}
	}

	/// <summary>
	/// Needs a CsvDebugInAppStoreImplementation on the same GameObject; GetComponent returns null
	/// otherwise and Initialize then throws.
	/// </summary>
	private void InitializeDebugImplementation()
	{
		// Keeps the flag in line with the implementation actually chosen.
		useDebugImplementation = true;
		_implementation = base.gameObject.GetComponent<CsvDebugInAppStoreImplementation>();
		_implementation.Initialize(this);
	}

	private void OnApplicationQuit()
	{
		DeInitialize();
	}

	/// <summary>
	/// Resuming after more than 180 seconds refreshes product infos.
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			realTimeSinceStartupWhenTabbedOut = Time.realtimeSinceStartup;
		}
		else
		{
			// The field starts at -1, so a resume with no earlier pause measures from -1 and
			// counts startup time plus one second.
			float pausedSeconds = Mathf.Abs(Time.realtimeSinceStartup - realTimeSinceStartupWhenTabbedOut);
			if (pausedSeconds > minimalPauseTimeToTriggerItemInfoUpdate)
			{
				Debug.Log("Tabbed back in after " + pausedSeconds + " seconds. Updating product infos.");
				UpdateProductInfos();
			}
		}
	}
}
