// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): accepts every event and sends nothing anywhere.
using System.Collections.Generic;
using GameAnalyticsSDK.Setup;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        private static Settings settings;

        public static Settings SettingsGA
        {
            get
            {
                // First use creates a new, empty settings object, whereas the real SDK loads its
                // configured settings asset from Resources.
                if (settings == null)
                    settings = ScriptableObject.CreateInstance<Settings>();
                return settings;
            }
        }

        public static void Initialize(string gameKey, string secretKey)
        {
        }

        public static void SetEnabledManualSessionHandling(bool enabled)
        {
        }

        public static void EndSession()
        {
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
        }

        public static void NewDesignEvent(string eventName)
        {
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
        }
    }
}

namespace GameAnalyticsSDK.Setup
{
    public class Settings : ScriptableObject
    {
        public bool autoInitializeOnAwake;
        private readonly List<RuntimePlatform> platforms = new List<RuntimePlatform>();

        public List<RuntimePlatform> GetAvailablePlatforms()
        {
            return platforms;
        }
    }
}
