// Stand-in for the Facebook SDK's FB front end (Facebook.Unity): it initializes, never logs in, and answers every request with an error result.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            // Always false in this stub; the SDK reports whether a current user access token is
            // held.
            get { return false; }
        }

        public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true, HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null, string urlSchemeSuffix = null)
        {
            // Initialization completes here before returning, and the callback runs at once; in
            // the SDK it finishes later and calls back then.
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback);
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Answer(callback);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Answer(callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback);
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Answer(callback);
        }

        private static void Answer<T>(FacebookDelegate<T> callback) where T : IResult
        {
            if (callback != null)
                callback((T)(IResult)new ErrorResult());
        }

        private sealed class ErrorResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
        {
            public string Error
            {
                get { return "Facebook is not available"; }
            }

            public IDictionary<string, object> ResultDictionary
            {
                get { return new Dictionary<string, object>(); }
            }

            public string RawResult
            {
                get { return string.Empty; }
            }

            public bool Cancelled
            {
                get { return false; }
            }

            public AccessToken AccessToken
            {
                get { return null; }
            }

            public IList<object> ResultList
            {
                get { return new List<object>(); }
            }

            public Texture2D Texture
            {
                get { return null; }
            }

            public string RequestID
            {
                get { return null; }
            }

            public IEnumerable<string> To
            {
                get { return new string[0]; }
            }

            public string PostId
            {
                get { return null; }
            }
        }
    }
}
