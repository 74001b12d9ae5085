/*
 * Two mobile handler interfaces with the same three completion methods. One receives raw string
 * messages and the other receives ResultContainer objects.
 */
namespace Facebook.Unity.Mobile
{
	internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
	{
		void OnAppInviteComplete(string message);
		void OnFetchDeferredAppLinkComplete(string message);
		void OnRefreshCurrentAccessTokenComplete(string message);
	}

	internal interface IMobileFacebookResultHandler : IFacebookResultHandler
	{
		void OnAppInviteComplete(ResultContainer resultContainer);
		void OnFetchDeferredAppLinkComplete(ResultContainer resultContainer);
		void OnRefreshCurrentAccessTokenComplete(ResultContainer resultContainer);
	}
}
