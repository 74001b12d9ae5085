/*
 * Wraps the Facebook Unity SDK in a singleton component that initializes the SDK, logs the user
 * in, and then uploads an image, shares a link or sends friend invites. Each public action stores
 * its payload in a field. If the user is not logged in, it points toCallOnLoginSuccess at a resume
 * step and calls LogIn, which defers itself through toCallOnInitSuccess until FB.Init completes.
 * Login finishes in two stages: LoginCallback checks the login state, and LoginCallback2 fetches
 * first_name before running the pending action. Callback fields are shared, so starting a new
 * request replaces the handlers of one still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System;

/// <summary>
/// Facebook authorizer controller. Controls the Facebook wrapper itself. 
/// </summary>
public class FacebookAuthorizerController : SingletonMonoBehaviour<FacebookAuthorizerController>
{
    /// <summary>
    /// Receives the error, which is null in that branch, and the raw Graph result, then is cleared,
    /// so it fires at most once per upload.
    /// </summary>
    public System.Action<string, object> OnPictureUploadedSuccessfully;
    /// <summary>
    /// Shared by login failures and upload failures, and cleared after it fires; InviteFriends does
    /// not set it, so a failed login there fires whatever an earlier call left.
    /// </summary>
    public System.Action OnFailCommunication;
	
	public bool	disabled;
	public string applicationId;
	[SerializeField]
	public string[] permissions = new string[]{"public_profile", "user_friends", "email"};
	/// <summary>
	/// Filled from the first_name Graph field once login has been confirmed.
	/// </summary>
	public string FacebookUser{get; private set;}
    public string urlSchemeSuffix = string.Empty;

	// If true, we will ask for publising permissions
	public bool requestPublishPermissions;
		
	// If true, it will initialize the SDK when the Start method is triggered
	public bool initializeFacebookOnStart;
	
	// Store the access token of the previously authenticated user
    [System.Obsolete]
	[HideInInspector]
	public string previousAccessToken;
	
	/// <summary>
	/// Set only by LogIn, so that onInitComplete can retry the login once the SDK is ready.
	/// </summary>
	private System.Action	toCallOnInitSuccess = null;
	/// <summary>
	/// Resume step run by LoginCallback2 after a confirmed login; each public action resets it
	/// first, but it is not cleared after it runs.
	/// </summary>
	private System.Action	toCallOnLoginSuccess = null;
    private ImageData imgData;
    private PostData postData;
    private class ImageData
    {
        public byte[] imageData;
        public string imageCaption;
        public ImageData(byte[] imageData, string imageCaption)
        {
            this.imageData = imageData;
            this.imageCaption = imageCaption;
        }
    }

    private class PostData
    {
        public string message;
        public string link;
        public string linkName;
        public string linkToImage;
        public string caption;
        public System.Action<string, object> completionHandler;
        public System.Action onAuthentificationFailed;

        public PostData(string message, string link, string linkName, string linkToImage, string caption, System.Action<string, object> completionHandler, System.Action onAuthentificationFailed)
        {
            this.message = message;
            this.link = link;
            this.linkName = linkName;
            this.linkToImage = linkToImage;
            this.caption = caption;
			this.completionHandler = completionHandler;
			this.onAuthentificationFailed = onAuthentificationFailed;
        }
    }

	/// <summary>
	/// Logs out before the base singleton teardown, so no session outlives the component.
	/// </summary>
	protected override void OnDestroy()
	{
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }

        base.OnDestroy();
	}
	
	// Use this for initialization
	void Start () 
	{
		if(initializeFacebookOnStart)
        {
            // An already initialized SDK only needs ActivateApp; calling Init again is skipped.
            if (!FB.IsInitialized)
            {
                InitFacebookSession();
            }
            else
                FB.ActivateApp();
        }
	}
	
	/// <summary>
	/// Checks if the asset is initialized
	/// </summary>
	public bool IsInitialized()
	{
		return FB.IsInitialized;
	}
	
	/// <summary>
	/// Logs the user to Facebook
	/// </summary>
	public void LogIn()
	{
        // The retry clears this hook on entry, because by then FB.IsInitialized is true, so LogIn
        // cannot loop through init again.
        toCallOnInitSuccess = null;
        if (!FB.IsInitialized)
        {
            toCallOnInitSuccess = LogIn;
            InitFacebookSession();
            return;
        }

        // If we request also publish permissions
		if(requestPublishPermissions)
		{
			Debug.Log("Facebook: LogInWithPublishPermissions");
			FB.LogInWithPublishPermissions(this.permissions, this.LoginCallback);
		}
		else
		{
			Debug.Log("Facebook: LogInWitReadPermissions");
			FB.LogInWithReadPermissions(this.permissions, this.LoginCallback);
		}
	}
	
	/// <summary>
	/// Keeps a second FB.Init from starting while one is pending; only onInitComplete resets it.
	/// </summary>
	private bool	isDuringInit = false;

	/// <summary>
	/// Initiates the Facebook SDK
	/// </summary>
    private void InitFacebookSession()
    {
        if (!FB.IsInitialized && !isDuringInit)
        {
            Debug.Log("Facebook: FB.Init with appID" + this.applicationId);

            isDuringInit = true;

            FB.Init(this.applicationId, urlSchemeSuffix: this.urlSchemeSuffix, onInitComplete: onInitComplete);
        }
    }

	/// <summary>
	/// Facebook SDK init callback
	/// </summary>
	void onInitComplete()
	{
		Debug.Log("Facebook initialized successfully!");
		
		// Cleared before the hook runs, so the retried LogIn sees a settled state.
		isDuringInit = false;
		if(toCallOnInitSuccess != null)
			toCallOnInitSuccess();
	}
	
	/// <summary>
	/// Gets the data after logging to
	/// </summary>
	/// <param name="result">Result.</param>
	void LoginCallback(ILoginResult result)
	{
		// Decides by FB.IsLoggedIn rather than by the result object; the failure handler is fired
		// once and then cleared.
		if (!FB.IsLoggedIn)
		{
			Debug.Log("Facebook: Not Logged In");

            if(OnFailCommunication != null)
            {
                OnFailCommunication();
                OnFailCommunication = null;
            }
		}
		else
		{
			Debug.Log("Login was successful, trying to retrieve user name.");
            // Login counts as successful only after this name lookup succeeds in LoginCallback2.
            FB.API("/me?fields=first_name", HttpMethod.GET, this.LoginCallback2);
			return;
		}
	}

    void LoginCallback2(IGraphResult result)
    {
        // A logout, a Graph error, a missing dictionary or a missing first_name key all take this
        // branch, and each is logged as a cancellation.
        if (!FB.IsLoggedIn || result.Error != null || result.ResultDictionary == null || !result.ResultDictionary.ContainsKey("first_name"))
        {
            Debug.Log("Facebook Login cancelled by Player");
            if(OnFailCommunication != null)
            {
                OnFailCommunication();
                OnFailCommunication = null;
            }
        }
        else
        {
            var dict = result.ResultDictionary;
            this.FacebookUser = dict["first_name"].ToString();

            Debug.Log("Logged in as: " + this.FacebookUser);

            if (toCallOnLoginSuccess != null)
                toCallOnLoginSuccess();
        }
    }
		
	/// <summary>
	/// Post an image to the timeline. Works better with a .png file
	/// </summary>
	/// <param name="imageData">Image data.</param>
	/// <param name="caption">Caption.</param>
	public void _UploadImageToFacebook(byte[] imageData, string caption, System.Action<string, object> OnSuccess = null, System.Action OnFail = null)
    {
        // Overwrites any handlers that an earlier upload left pending.
        OnPictureUploadedSuccessfully = OnSuccess;
        OnFailCommunication = OnFail;

		Debug.Log("Facebook: Trying to post to Feed");

		this.toCallOnLoginSuccess = null;

		// Kept in a field so that UploadImage can run later from the login resume hook.
		imgData = new ImageData(imageData, caption);

		if(!FB.IsLoggedIn)
		{
			this.toCallOnLoginSuccess = this.UploadImage;

			this.LogIn();
		}
		else
		{
			this.UploadImage();
		}
	}
	
	private void UploadImage()
	{
		// Does nothing when no payload is pending, such as after the previous upload's callback.
		if(this.imgData != null)
		{
			WWWForm wwwForm = new WWWForm();
			
			wwwForm.AddField("message", this.imgData.imageCaption);
			// The bytes are always labelled image/png, whatever their real format.
			wwwForm.AddBinaryData("image", this.imgData.imageData, "image/png");
			
			FB.API("me/photos/", HttpMethod.POST, this.ImgPostCallback, wwwForm);
		}
	}
	
	private void ImgPostCallback(IGraphResult result)
	{
        // Cleared before dispatching, so each stored payload is posted at most once.
        imgData = null;
        if (result.Error != null)
        {
            if (OnFailCommunication != null)
            {
                OnFailCommunication();
                OnFailCommunication = null;
            }
        }
        else
        {
            if (OnPictureUploadedSuccessfully != null)
            {
                OnPictureUploadedSuccessfully(result.Error, result.RawResult);
                OnPictureUploadedSuccessfully = null;
            }
        }
	}

    public void _PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, System.Action<string, object> completionHandler, System.Action onAuthenicationFailed)
    {
        // Only the failure handler goes to OnFailCommunication for login failures; the completion
        // handler travels inside postData.
        OnFailCommunication = onAuthenicationFailed;

        toCallOnLoginSuccess = null;

        postData = new PostData(message, link, linkName, linkToImage, caption, completionHandler, onAuthenicationFailed);

        if (!FB.IsLoggedIn)
        {
            toCallOnLoginSuccess = this.PostMessage;

            this.LogIn();
        }
        else
        {
            this.PostMessage();
        }
    }

    private void PostMessage()
    {
        if (this.postData != null)
        {
            // System.Uri throws on a null or relative string, so both link and linkToImage must be
            // absolute URIs.
            var uri = new Uri(this.postData.link);

            // Empty toId and mediaSource; caption is passed as the link caption and message as the
            // link description.
            FB.FeedShare(string.Empty, uri, this.postData.linkName, this.postData.caption, this.postData.message, new Uri(this.postData.linkToImage), string.Empty, this.PostMessageCallback);
        }
    }

    void PostMessageCallback(IShareResult result)
    {
        // A share failure calls the same delegate that was given for authentication failure.
        if (result.Error != null)
        {
			if (postData.onAuthentificationFailed != null)
			{
				postData.onAuthentificationFailed();
				postData.onAuthentificationFailed = null;
			}
        }
        else
        {
            Debug.Log("FACEBOOK: Success Response: " + result.ToString());
            if (postData.completionHandler != null)
            {
                postData.completionHandler(result.Error, result.RawResult);
                postData.completionHandler = null;
            }
        }

        // Cleared on both paths, so a later share starts from a fresh payload.
        postData = null;
    }

    public void InviteFriends(string message, Action<IEnumerable<string>> completeCallback, Action cancelCallback, Action<string> errorCallback)
    {
        toCallOnLoginSuccess = null;

        if (!FB.IsLoggedIn)
        {
            // The closure re-enters with the same arguments after login, and FB.IsLoggedIn then
            // routes it to AppRequest.
            toCallOnLoginSuccess = () => {this.InviteFriends(message, completeCallback, cancelCallback, errorCallback);};

            this.LogIn();
        }
        else
        {
            // No recipients, filters, exclusions or maximum are preset, and data and title are
            // empty.
            FB.AppRequest(message, null, null, null, null, string.Empty, string.Empty,
            delegate (IAppRequestResult result) { 
                this.OnFriendsInviteCompleted(result, completeCallback, cancelCallback, errorCallback);
            });
        }
    }

    private void OnFriendsInviteCompleted(IAppRequestResult result, Action<IEnumerable<string>> completeCallback, Action cancelCallback, Action<string> errorCallback)
    {
        // Cancellation is checked before errors, and completion is reported only when neither
        // applies.
        if (result.Cancelled)
        {
            if (cancelCallback != null)
            {
                cancelCallback();
            }
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            if (errorCallback != null)
            {
                errorCallback(result.Error);
            }
        }
        else if (completeCallback != null)
        {
            // Passes the recipient ids from the SDK result.
            completeCallback(result.To);
        }
    }
}
