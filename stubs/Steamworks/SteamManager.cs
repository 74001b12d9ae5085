// Stand-in for the Steam client binding SteamManager: no Steam client answers, so it is never initialized and lists no game.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager instance;

    public static SteamManager Instance
    {
        get { return instance; }
    }

    public static bool Initialized
    {
        get { return false; }
    }

    private void Awake()
    {
        if (instance == null)
            instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public bool IsGameListedInSteamLib()
    {
        return false;
    }

    public string getLanguage()
    {
        return string.Empty;
    }
}
