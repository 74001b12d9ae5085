/*
 * Shared Facebook SDK types: result interfaces that all derive from IResult, a generic callback
 * that accepts only those results, and enums for platform, HTTP method, Open Graph action and
 * share dialog mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// The where T : IResult constraint lets one callback type serve every result interface here,
	/// e.g. FacebookDelegate&lt;ILoginResult&gt;.
	/// </summary>
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	internal enum FacebookUnityPlatform
	{
		Unknown,
		Android,
		IOS,
		WebGL,
		WebPlayer
	}

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IAccessTokenRefreshResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
		string TargetUrl { get; }
		string Ref { get; }
		IDictionary<string, object> Extras { get; }
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
		Texture2D Texture { get; }
	}

	public interface IGroupCreateResult : IResult
	{
		string GroupId { get; }
	}

	/// <summary>
	/// Internal, unlike the other result interfaces, so CallbackId is not visible outside the
	/// assembly.
	/// </summary>
	internal interface IInternalResult : IResult
	{
		string CallbackId { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IPayResult : IResult
	{
		long ErrorCode { get; }
	}

	/// <summary>
	/// Base of every result interface in this file, so any handler can read Error, Cancelled and
	/// the raw or parsed result.
	/// </summary>
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public delegate void InitDelegate();

	public enum OGActionType
	{
		SEND,
		ASKFOR,
		TURN
	}

	public enum ShareDialogMode
	{
		AUTOMATIC,
		NATIVE,
		WEB,
		FEED
	}
}
