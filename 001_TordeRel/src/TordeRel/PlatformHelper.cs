namespace TordeRel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;


    public static class PlatformHelper
    {
        #region Enums

        public enum Platform
        {
            Editor,
            Ios,
            Android,

            WP8,
            Windows,
            Mac,
            Linux,
            WebGL,

            XBoxOne,
            PS4,
            Vita,
            Switch,

            Amazon,
            TVOS_AppleTV,
            TVOS_AppleWatch
        }

        #endregion Enums


        #region Methods

        public static List<Platform> PlatfomStrings()
        {
            return Enum.GetValues(typeof(Platform)).Cast<Platform>().ToList();
        }

        public static bool IsPlatformWithMouse()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.WebGLPlayer:
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }

        public static bool IsPlatformWithTouchPad()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }

        public static bool IsMobilePlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                {
                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }

        public static bool IsEditorPlatform()
        {
            return Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.OSXEditor;
        }

        public static Platform GetPlatform()
        {
            return GetPlatform(Application.platform);
        }

        public static Platform GetPlatform(RuntimePlatform runtimePlatform)
        {
            switch (runtimePlatform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                {
                    return Platform.Editor;
                }
                case RuntimePlatform.Android:
                {
                    return Platform.Android;
                }
                case RuntimePlatform.IPhonePlayer:
                {
                    return Platform.Ios;
                }
                case RuntimePlatform.WindowsPlayer:
                {
                    return Platform.Windows;
                }
                case RuntimePlatform.OSXPlayer:
                {
                    return Platform.Mac;
                }
                case RuntimePlatform.LinuxPlayer:
                {
                    return Platform.Linux;
                }
                case RuntimePlatform.WebGLPlayer:
                {
                    return Platform.WebGL;
                }
                case RuntimePlatform.XboxOne:
                {
                    return Platform.XBoxOne;
                }
                case RuntimePlatform.Switch:
                {
                    return Platform.Switch;
                }

                default:
                {
                    Debug.LogError(string.Concat("Runtime platform ", runtimePlatform, " is not mapped to a platform!"));
                    throw new NotImplementedException();
                }
            }
        }

        public static Platform GetBuildTargetPlatform()
        {
    #if UNITY_ANDROID
            return Platform.Android;
    #endif

            return Platform.Windows;
        }

        #endregion Methods
    }
}
