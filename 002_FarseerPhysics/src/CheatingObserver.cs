using System;
using System.Collections;
using TordeRel;
using UnityEngine;

/// <summary>
/// Keeps a cheater flag in player preferences and raises an event when it changes.
/// </summary>
public class CheatingObserver : InitializationBehaviour
{
    /// <summary>
    /// The is cheater key.
    /// </summary>
    private const string isCheaterKey = "IsCheater";
    /// <summary>
    /// The is cheater.
    /// </summary>
    private bool isCheater;
    /// <summary>
    /// The is cheater preferences.
    /// </summary>
    private PlayerPreferences.Bool isCheaterPreferences;
    /// <summary>
    /// Gets or sets a value indicating whether this instance is cheater.
    /// </summary>
    /// <value><c>true</c> if this instance is cheater; otherwise, <c>false</c>.</value>
    public bool IsCheater
    {
        get
        {
            return isCheater;
        }
        set
        {
            // Setting the same value again neither writes the preference nor raises the event.
            if (value != isCheater)
            {
                isCheater = value;
                isCheaterPreferences.value = isCheater;
                FireIsCheaterChanged();
            }
        }
    }
    /// <summary>
    /// Occurs when is cheater changed.
    /// </summary>
    public event Action<bool> IsCheaterChanged;

    /// <summary>
    /// Awaked coroutine.
    /// </summary>
    /// <returns></returns>
    protected override IEnumerable AwakeEx()
    {
        // Loads the stored flag before base initialization so the value is ready when
        // initialization completes; it defaults to false.
        PlayerPrefsInitialized();
        yield return base.AwakeEx();
    }

    /// <summary>
    /// Raises the player prefs initialized event.
    /// </summary>
    private void PlayerPrefsInitialized()
    {
        isCheaterPreferences = new PlayerPreferences.Bool(isCheaterKey, false);
        // Loading sets the field directly, so no change event fires for the stored value.
        isCheater = isCheaterPreferences.value;
    }

    /// <summary>
    /// Fires the is cheater changed.
    /// </summary>
    private void FireIsCheaterChanged()
    {
        Debug.Log("IsCheaterChanged to " + isCheater);
        if (IsCheaterChanged != null)
            IsCheaterChanged(isCheater);
    }
}
