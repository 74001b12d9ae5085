namespace FortumoPay {
	/// <summary>
	/// Represents data sent in a payment request to Fortumo SDK. From the basic SDK point of view presence
	/// of a certain parameter only matters depending on the context - for example, if the transaction object
	/// is to be exchanged with real cash, then all fields become required. The same way, if no such 
	/// transaction is meant to occur, the only field required is "serviceId". The created transaction object
	/// typically contains that information payload, to be unpacked later by the application.
	/// </summary>
	public class PaymentRequest {
		/// <summary>
		/// Fortumo SDK asynchronously returns the result of the MakePayment operation via the onActivityResult method on the calling intent or via a broadcast.  If the result is sent via
		/// a broadcast you also need to specify the APP_SECRET. The broadcast will be only sent to the WhateverPaidService you register in the AndroidManifest.xml file 
		/// (with intent-filter als). This is the only way to receive a broadcast when the user is in the browser during the payment.
		/// </summary>
		public bool? consumable;
		
		/// <summary>
		/// Fortumo supports an optional parameter that is used to increase or decrease the amount of virtual currency
		/// that will be credited to user's account following a completed transaction. By default this parameter is set to "1.0", which means that no extra
		/// virtual currency will be credited for that particular transaction [i.e. a 300 coins for 5 EUR transactions
		/// will credit 300 coins and a 1.50 EUR transaction will credit 300 coins]. By setting up a custom value
		/// for the multiplier, an SDK user has the flexibility to credit more or less coins depending on the paid amount. In our example with player receiving 300 coins for
		/// 5 EUR transaction, one can set the multiplier to value of 2.0 and as a result 600 coins
		/// will be credited to that player.
		/// </summary>
		public double? creditsMultiplier;

		/// <summary>
		/// The displayString is shown to the user in notifications and other places. Make sure it is properly localised.
		/// </summary>
		public string displayString;
		
		/// <summary>
		/// In the constructor, set the icon parameter to the resource associated to the icon to be showed on the promotion screens. (for example MyApp/res/drawable/my_icon) 
		/// If not set, the placeholder icon is used. The iconAndroidResourceId must be at least 40dp x 40dp in size. We recommend using icons with 
		/// resolution 80 x 80 pixels which is for example achived by creating a 40 x 40 dp image. SDK is then scaling it for 
		/// different devices. Transparent images are not supported. For the background, please use white. The recommended 
		/// form for transaction display icon is quadratic, but delivery of rectangles or images with different side is 
		/// possible (they'll get cropped in the middle). The shape of image corners is rounded: When space is scarce, Android does not show whole icons, but image cropped to fit the space.
		/// </summary>
		public int? iconAndroidResourceId;

		/// <summary> 
		///  In the constructor use this optional parameter to check that the price at Fortumo is the same as in your app. This will make you safe from account holder fraud. E.g. "0.50".
		///  We will check in the external merchant callback that the received amount has the same amount as specified here.
		///  Note: In the external merchant callback you will receive this parameter with the key "price_amount". If the service provides tiered pricing then you can use this.
		///  In other case the parameter will always contain the value for this service. More info here: https://developers.fortumo.com/mobile_payments/421
		/// </summary>
		public string priceAmount;
		
		/// <summary>
		/// Use this optional parameter to check that the price currency at Fortumo is the same as in your app. Please note that this is ISO4217 currency code (e.g. "EUR") and NOT ISO 4217 numeric code (e.g. "978").
		///  E.g. "EUR". Can be anything from "EUR", "USD", "GBP", "SEK", "CAD", "CNY", "ILS", "AED", "TRY", "INR", "JPY", "BRL", "NOK", "MYR", "HKD", "TWD", "PLN", "RUB", "IRT", "TJT",
		///  "TMT", "UZS", "KZT", "KGT", "SAR", "CHF"
		/// Note: In the external merchant callback you will receive this parameter with the key "price_currency". If the service provides tiered pricing then you can use this.
		/// In other case the parameter will always contain the value for this service. More info here: https://developers.fortumo.com/mobile_payments/421
		/// </summary>	
		public string priceCurrency;
		
		/// <summary>
		/// A product name must be at least 3 characters long. The maximum length is 30 characters. 
		/// It must remain unchanged after first compile time and it can only contain lower case-sensitive letters a-z, numbers 0-9 and underscore (_). You can edit its display string via Fortumo Developer Zone.
		/// </summary>
		public string productName;
		
		/// <summary>
		/// Service ID. You can get this in the Fortumo Dev Center by clicking on the service.
		/// </summary>
		public string serviceId;

		/// <summary>
		/// APP_SECRET. You can get this in the Fortumo Dev Center by clicking on the service.
		/// </summary>
		public string appSecret;

		public override string ToString()
		{
			// consumable is bool?, so the lifted comparison is true only for a value of true. Null
			// and false both print nothing.
			bool consumableIsTrue = true;
			// Each set field adds a segment with a leading space, and an empty request prints
			// "PaymentRequest[]". serviceId "abc" with consumable true prints "PaymentRequest[
			// consumable serviceId:abc]". The secret's value is never printed, only the marker "
			// secret_is_used" when it is non-null.
			return string.Format("PaymentRequest[{0}{1}{2}{3}{4}{5}{6}{7}{8}]",
							     consumable == consumableIsTrue ? " consumable" : string.Empty,
							     creditsMultiplier.HasValue ? " creditsMultiplier:" + creditsMultiplier : string.Empty,
							     displayString != null ? " displayString:" + displayString : string.Empty,
							     iconAndroidResourceId.HasValue ? " iconAndroidResourceId:" + iconAndroidResourceId : string.Empty,
							     productName != null ? " productName:" + productName : string.Empty,
							     priceAmount != null ? " priceAmount:" + priceAmount : string.Empty,
							     priceCurrency != null ? " priceCurrency:" + priceCurrency : string.Empty,
							     serviceId != null ? " serviceId:" + serviceId : string.Empty,
							     appSecret != null ? " secret_is_used" : string.Empty);
		}

	}


	/// <summary>
	/// Fortumo SDK is a library used to execute in-application billing (mobile payments). It create a data object respective to
	/// the action of purchase. Passed from asynchronous callback such as broadcast, similarly to the transaction
	/// object back to the application. Please see documentation: https://developers.fortumo.com/mobile_payments/appendix_2#About_fields_and_signature_calculation
	/// </summary>
	public class PaymentResponse {
		/// <summary>
		/// Whether or not the purchase is successfully done and the money for it can be accounted to the owner of the service.
		/// </summary>		
		public MessageStatus billingStatus;

		/// <summary>
		/// Amount of virtual currency to be credited.
		/// </summary>
		public string creditAmount;

		/// <summary>
		/// Name of virtual currency to be credited.
		/// </summary>
		public string creditName;

		/// <summary>
		/// Unique numeric identifier for the message.
		/// </summary>
		public long messageId;

		/// <summary>
		/// Unique ID of the payment
		/// </summary>
		public string paymentCode;

		/// <summary>
		/// Contains the price amount of the payment
		/// </summary>
		public string priceAmount;

		/// <summary>
		/// Contains the price currency of the payment
		/// </summary>
		public string priceCurrency;

		/// <summary>
		/// Name of the product or level that the user bought (according to the request).
		/// </summary>
		public string productName;

		/// <summary>
		/// Service ID.
		/// </summary>
		public string serviceId;

		/// <summary>
		/// Identifier for the user.
		/// </summary>
		public string userId;

		/// <summary>
		/// creditAmount arrives as text and is parsed again on every read; nothing is cached.
		/// </summary>
		public int creditAmountAsInt
		{
			// int.Parse uses the current culture. It throws ArgumentNullException on null,
			// FormatException on text such as "1.5" or "", and OverflowException beyond the int
			// range. "300" gives 300.
			get { return int.Parse(creditAmount); }
		}

		/// <summary>
		/// Unlike PaymentRequest.ToString, every field is printed, including userId and
		/// paymentCode, and null fields appear as empty text.
		/// </summary>
		public override string ToString()
		{
			// The field order here matches the placeholders 0 to 9. Adding a field needs a new
			// index in both the format string and the argument list.
			return string.Format ("PaymentResponse[billingStatus:{0} creditAmount:{1} creditName:{2} messageId:{3} paymentCode:{4} priceAmount:{5} priceCurrency:{6} productName:{7} serviceId:{8} userId:{9}]",
			                      this.billingStatus, this.creditAmount, this.creditName, this.messageId, this.paymentCode, this.priceAmount, this.priceCurrency, this.productName, this.serviceId, this.userId);
		}
	}
}
