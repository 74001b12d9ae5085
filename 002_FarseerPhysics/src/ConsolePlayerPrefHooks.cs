/*
 * Provides four adapters, for bool, float, int and string, that route PlayerPreferences reads and
 * writes to the ConsolePlayerPrefsProfile singleton. Each adapter keeps one static instance, and
 * Init must run before HookIn, since HookIn assigns whatever instance exists, even null, to the
 * matching PlayerPreferences hook; HookOut sets that hook back to null. Every key method first
 * checks that the profile singleton exists, and logs an error and returns false or does nothing
 * when it does not. GetValue relies on hasKey, which treats a null result from the profile as a
 * missing key, before it unwraps the value.
 */
using UnityEngine;

using TordeRel;

public class ConsolePlayerPrefHooks:MonoBehaviour 
{

    /// <summary>
    /// Bool adapter; its HookIn and HookOut also write a log line, unlike the other three adapters.
    /// </summary>
    public class ConsoleBool : PlayerPreferences.IExternalPlayerPrefsHook<bool>
    {
        /// <summary>
        /// Single shared instance, created lazily by Init and handed to the hook by HookIn.
        /// </summary>
        public static ConsoleBool _instance;

        /// <summary>
        /// Creates the instance only once, so repeat calls keep the existing one and a hook that
        /// already points at it stays valid.
        /// </summary>
        public static void Init()
        {
            if (_instance == null)
                _instance = new ConsoleBool();
        }

        /// <summary>
        /// Call after Init; before it, _instance is null and the hook is set to null.
        /// </summary>
        public static void HookIn()
        {
            PlayerPreferences.Bool.hook = _instance;
            Debug.Log("ConsoleBool hooked in!");
        }

        public static void HookOut()
        {
            PlayerPreferences.Bool.hook = null;
            Debug.Log("ConsoleBool hooked out!");
        }           

        /// <summary>
        /// True only when the profile holds a bool under this key, because the profile returns null
        /// for unknown keys.
        /// </summary>
        public bool hasKey(string key)
        {
            if(!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            return ConsolePlayerPrefsProfile.instance.GetBool(key) != null;            
        }

        /// <summary>
        /// Returns false with value left at false when the profile is missing or the key is absent;
        /// the cast to bool is reached only after hasKey has confirmed a non-null result.
        /// </summary>
        public bool GetValue(string key, out bool value)
        {
            value = false;
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }
            
            if(!hasKey(key))
            {
                Debug.LogError("Key not found: " + key);
                return false;
            }

            value = (bool)ConsolePlayerPrefsProfile.instance.GetBool(key);
            return true;
        }

        /// <summary>
        /// Writes through the profile, which marks itself changed; without a profile the value is
        /// dropped after logging.
        /// </summary>
        public void SetValue(string key, bool value)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return;
            }

            ConsolePlayerPrefsProfile.instance.SetBool(key, value);
        }
    }

    /// <summary>
    /// Float adapter, following the same pattern as the bool one, with 0 as the value when a read
    /// fails.
    /// </summary>
    public class ConsoleFloat : PlayerPreferences.IExternalPlayerPrefsHook<float>
    {
        public static ConsoleFloat _instance;

        public static void Init()
        {
            if(_instance == null)
            {
                _instance = new ConsoleFloat();
            }
        }

        /// <summary>
        /// Leaves the hook null if Init has not been called first.
        /// </summary>
        public static void HookIn()
        {
            PlayerPreferences.Float.hook = _instance;
        }

        public static void HookOut()
        {
            PlayerPreferences.Float.hook = null;
        }

        public bool hasKey(string key)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            return ConsolePlayerPrefsProfile.instance.GetFloat(key) != null;
        }

        public bool GetValue(string key, out float value)
        {
            value = 0.0f;
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            if (!hasKey(key))
            {
                Debug.LogError("Key not found: " + key);
                return false;
            }

            // The cast unwraps the nullable float, which hasKey has already checked is not null.
            value = (float)ConsolePlayerPrefsProfile.instance.GetFloat(key);
            return true;
        }

        public void SetValue(string key, float value)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return;
            }

            ConsolePlayerPrefsProfile.instance.SetFloat(key, value);
        }
    }

    /// <summary>
    /// Int adapter; a failed read leaves value at 0.
    /// </summary>
    public class ConsoleInt : PlayerPreferences.IExternalPlayerPrefsHook<int>
    {
        public static ConsoleInt _instance;

        public static void Init()
        {
            if (_instance == null)
            {
                _instance = new ConsoleInt();
            }
        }

        public static void HookIn()
        {
            PlayerPreferences.Int.hook = _instance;
        }

        public static void HookOut()
        {
            PlayerPreferences.Int.hook = null;
        }

        public bool hasKey(string key)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            return ConsolePlayerPrefsProfile.instance.GetInt(key) != null;
        }
            
        public bool GetValue(string key, out int value)
        {
            value = 0;
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            if (!hasKey(key))
            {
                Debug.LogError("Key not found: " + key);
                return false;
            }

            value = (int)ConsolePlayerPrefsProfile.instance.GetInt(key);
            return true;
        }

        public void SetValue(string key, int value)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return;
            }

            ConsolePlayerPrefsProfile.instance.SetInt(key, value);
        }
    }

    /// <summary>
    /// String adapter; it differs from the others in what counts as a present key.
    /// </summary>
    public class ConsoleString : PlayerPreferences.IExternalPlayerPrefsHook<string>
    {
        public static ConsoleString _instance;

        public static void Init()
        {
            if (_instance == null)
            {
                _instance = new ConsoleString();
            }
        }

        public static void HookIn()
        {
            PlayerPreferences.String.hook = _instance;
        }

        public static void HookOut()
        {
            PlayerPreferences.String.hook = null;
        }

        public bool hasKey(string key)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            // Unlike the other types, a stored empty string counts as missing, so GetValue on it
            // logs "Key not found" and returns false with value string.Empty.
            return !string.IsNullOrEmpty(ConsolePlayerPrefsProfile.instance.GetString(key));
        }
            
        public bool GetValue(string key, out string value)
        {
            value = string.Empty;
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return false;
            }

            if (!hasKey(key))
            {
                Debug.LogError("Key not found: " + key);
                return false;
            }

            value = ConsolePlayerPrefsProfile.instance.GetString(key);
            return true;
        }

        /// <summary>
        /// Writes the value as given, so storing an empty string later reads back as a missing key.
        /// </summary>
        public void SetValue(string key, string value)
        {
            if (!ConsolePlayerPrefsProfile.DoesSingletonInstanceExist())
            {
                Debug.LogError("No ConsolePlayerPrefsProfile found! Make sure ConsolePlayerPrefsProfile exists!");
                return;
            }

            ConsolePlayerPrefsProfile.instance.SetString(key, value);
        }
    }
    

    void Awake()
    {
    }


    void OnDestroy() 
    {
    }

}
