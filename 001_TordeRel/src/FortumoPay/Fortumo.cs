using System;
using System.Collections.Generic;
using UnityEngine;

namespace FortumoPay {

	/// <summary>
	/// Fortumo SDK provides mobile operator-billed purchases. Must call
	/// Fortumo.enablePaymentBroadcast method first for proper operation.
	/// </summary>
	public class Fortumo {
		public static void EnablePaymentBroadcast(string permission) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				FortumoInternalProxy.EnablePaymentBroadcast(permission);
			}
#endif
		}

		/// <summary>
		/// Get the payment status for specific product key for the current mobile client. This method must not be called in a tight loop - one call per invocation is sufficient.
		/// Note: consumption is not supported. Consumable products will always throw an error.
		/// </summary>
		/// <param name="serviceId">Service ID.</param>
		/// <param name="appSecret">APP_SECRET. You can get this in the Fortumo Dev Center by clicking on the service.</param>
		/// <param name="productName">Product name.</param>
		/// <returns>Payment status for the product in the context of the current handset.</returns>
		public static MessageStatus GetNonConsumablePaymentStatus(string serviceId, string appSecret, string productName) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				return FortumoInternalProxy.GetNonConsumablePaymentStatus(serviceId, appSecret, productName);
			}
#endif
			// In the editor, fake it until we make it!
			if (Application.isEditor) {
				return MessageStatus.Billed;
			}
			return MessageStatus.Failed;
		}

		/// <summary>
		/// Requests full transaction details given a particular message ID. The
		/// response is returned via the callback.
		/// </summary>
		/// <param name="messageId">Message identifier.</param>
		/// <param name="callback">An action to perform when a response has been processed.</param>
		public static void QueryPaymentResponse(long messageId, Action<PaymentResponse> callback) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				FortumoInternalProxy.instance.QueryPaymentResponse(messageId, callback);
				return;
			}
#endif
			callback (null);
		}

		/// <summary>
		/// Requests the purchase history for a service. The
		/// responses are returned via the callback.
		/// </summary>
		/// <param name="serviceId">Service ID.</param>
		/// <param name="appSecret">APP_SECRET. You can get this in the Fortumo Dev Center by clicking on the service.</param>
		/// <param name="callback">
		/// The payment stati.
		/// </param>
		public static void QueryPurchaseHistory(string serviceId, string appSecret, Action<List<PaymentResponse>> callback) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				FortumoInternalProxy.instance.QueryPurchaseHistory(serviceId, appSecret, callback);
				return;
			}
#endif
			callback (new List<PaymentResponse>());
		}

		/// <summary>
		/// Returns whether SDK will allow purchases via so-called pay-by-link option.
		/// </summary>
		/// <param name="serviceId">Service id.</param>
		/// <param name="appSecret">APP_SECRET. You can get this in the Fortumo Dev Center by clicking on the service.</param>
		/// <returns>Whether pay-by-link is allowed</returns>
		public static bool IsSupportedOperator(string serviceId, string appSecret) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				return FortumoInternalProxy.IsSupportedOperator(serviceId, appSecret);
			}
#endif
			return true;
		}

		/// <summary>
		/// Set to true to enable Fortumo SDK logging output.
		/// </summary>
		/// <param name="loggingEnabled">If set to <c>true</c> logging enabled.</param>
		public static void SetLoggingEnabled(bool loggingEnabled) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				FortumoInternalProxy.SetLoggingEnabled(loggingEnabled);
			}
#endif
		}

		/// <summary>
		/// Begins a payment transaction, invoking the mobile operator billing page as Android Activity. Very common way to avoid error is to assign PaymentRequest objects to
		/// a local variable and add paremeters to it; rather than passing
		/// all parameters in a single statement.
		/// </summary>
		/// <param name="request">Payment parameters.</param>
		public static void MakePayment (PaymentRequest request) {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				FortumoInternalProxy.instance.MakePayment(request);
				return;
			}
#endif
		}

		/// <summary>
		/// Returns Message ID of the oldest payment response received via broadcast. Returns -1 if there is no received broadcast messages.
		/// Messages should be retrieved via this function at regular intervals, for example, every 200ms - 1000ms. To process the message
		/// call QueryPaymentResponse with obtained message ID, which will return details about payment.
		/// </summary>
		/// <returns>The resolved broadcast message.</returns>
		public static long PullBroadcastMessageId() {
#if UNITY_ANDROID
			if (Application.platform == RuntimePlatform.Android) {
				return FortumoInternalProxy.PullBroadcastMessageId();
			}
#endif
			return -1;
		}
	}
}
