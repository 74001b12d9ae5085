/*
 * Static entry points that forward image and link posts to the singleton
 * FacebookAuthorizerController, so callers need no reference to the component.
 */
using System;

public static class FacebookController
{
    public static void PostImage(byte[] imageData, string caption, Action<string, object> OnSuccess = null, Action OnFail = null)
    {
        SingletonMonoBehaviour<FacebookAuthorizerController>.Instance._UploadImageToFacebook(imageData, caption, OnSuccess, OnFail);
    }

    public static void PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, System.Action<string, object> completionHandler, System.Action onAuthenicationFailed)
    {
        // Both handlers pass through unchanged, and the failure handler also serves as the login
        // failure handler.
        SingletonMonoBehaviour<FacebookAuthorizerController>.Instance._PostMessageWithLinkAndLinkToImage(message, link, linkName, linkToImage, caption, completionHandler, onAuthenicationFailed);
    }
}
