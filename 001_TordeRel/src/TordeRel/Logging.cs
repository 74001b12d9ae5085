/*
 * Two static helpers around Unity logging: Logger forwards straight to Debug, and LogHook relays
 * Unity's log messages to its OnUnityLog subscribers after dropping messages that match prefix
 * filters. LogHook hooks Application.logMessageReceived once, on the first subscription, and keeps
 * that hook afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel
{
    /// <summary>
    /// Les to Unitys inbuild logging system so than you can add your custom logging in the future or remove all of them easily.
    /// </summary>
    public static class Logger{
        /// <summary>
        /// Callls Unity Debug.Log
        /// </summary>
        /// <param name="message"></param>
        public static void Log(object message){
						Debug.Log(message);
        }

        /// <summary>
        /// Callls Unity Debug.LogWarning
        /// </summary>
        /// <param name="message"></param>
        public static void LogWarning(object message){
						Debug.LogWarning(message);
        }

        /// <summary>
        /// Callls Unity Debug.LogError
        /// </summary>
        /// <param name="message"></param>
        public static void LogError(object message){
						Debug.LogError(message);
        }
    }

    public static class LogHook {
        class StringAndBool {
            public string logTxt;
            public bool logOnce;
            public bool wasLoggedAlready;
        }

        static Application.LogCallback
            _OnUnityLog = null;
        static List<StringAndBool>
            excludeLogs = new List<StringAndBool>();

        private static bool
            _LogCallbackRegistered = false;

        public static event Application.LogCallback OnUnityLog {
            add {
                RegisterLogCallback();
                _OnUnityLog += value;
            }
            remove {
                // Removing a handler never unregisters the Unity callback; with no handlers left,
                // _Callback simply does nothing.
                _OnUnityLog -= value;
            }
        }

        /// <summary>
        /// Filters are never removed; an empty logTxt matches every message, since any string
        /// starts with the empty string.
        /// </summary>
        public static void AddExcludeFilter (string logTxt, bool logOnce = false) {
            excludeLogs.Add(new StringAndBool(){
                logOnce = logOnce,
                logTxt = logTxt,
                wasLoggedAlready = false
            });
        }

        static void RegisterLogCallback() {
            if (!_LogCallbackRegistered) {
                Application.logMessageReceived += _Callback;
                _LogCallbackRegistered = true;
            }
        }

        static void _Callback(string logMessage, string stackTrace, LogType type) {
            Application.LogCallback ev = _OnUnityLog;
            // Filters apply only while someone subscribes, so a once-filter's single pass is spent
            // only on a message that actually reaches handlers.
            if (ev != null) {
                for (int i = 0; i < excludeLogs.Count; ++i) {
                    var log = excludeLogs[i];
                    // Filters are checked in order, and any suppressing one ends the call. A
                    // once-filter lets its first match through but the loop goes on, so a later
                    // filter can still drop it. For example, filters ("Net", once) and ("Net",
                    // always) drop every "Net..." message, while the first still marks its pass as
                    // used.
                    if (logMessage.StartsWith(log.logTxt)) {
                        if (log.logOnce) {
                            if (log.wasLoggedAlready) return;
                            else log.wasLoggedAlready = true;
                        } else {
                            return;
                        }
                    }
                }
                ev(logMessage, stackTrace, type);
            }
        }
    }
}
