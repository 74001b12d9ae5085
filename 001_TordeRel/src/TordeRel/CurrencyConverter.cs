/*
 * Converts an amount between currencies by looking up a fixed value in US dollars for one unit of
 * each code and scaling through that common base. Codes it does not list have a rate of zero.
 */
using System;

namespace TordeRel
{
	/// <summary>
	/// Should be periodically updated to ensure accurate conversion.
	/// </summary>
	public static class CurrencyConverter
	{
		/// <summary>
		/// Multiplies by the source rate and divides by the target rate, e.g. 100 EUR to USD gives
		/// 100 * 1.274 / 1.0 = 127.4. An unlisted source code makes the result 0, and a null code
		/// throws when it is upper-cased.
		/// </summary>
		public static double Convert(double amount,  string currencyCode_From, string currencyCode_To)
		{
			currencyCode_From = currencyCode_From.ToUpperInvariant();
			currencyCode_To = currencyCode_To.ToUpperInvariant();

			double USD_From = ToUSD(currencyCode_From);
			double USD_To = ToUSD(currencyCode_To);

			// An unlisted target code has rate 0, so this returns 0 instead of dividing by zero.
			if (USD_To == 0)
			{
				return 0;
			}
			double result = amount * USD_From / USD_To;

			return result;
		}
		private static double ToUSD(string currencyCode_From)
		{
			double USD_From = 0.0;
			switch (currencyCode_From)
			{
				case "USD":
					USD_From = 1.0;
					break;
				case "EUR":
					USD_From = 1.274;
					break;
				case "CAD":
					USD_From = 0.9005;
					break;
				case "GBP":
					USD_From = 1.6286;
					break;
				case "KRW":
					USD_From = 981.0 / 1000000.0;
					break;
				case "SEK":
					USD_From = 0.1387;
					break;
				case "NZD":
					USD_From = 0.8320;
					break;
				case "AUD":
					USD_From = 0.9340;
					break;
				case "NOK":
					USD_From = 0.1559;
					break;
				case "RUB":
					USD_From = 0.026060;
					break;
				case "CHF":
					USD_From = 1.054500;
					break;
				case "JPY":
					USD_From = 0.009527;
					break;
				case "DKK":
					USD_From = 0.1711;
					break;
				case "BRL":
					USD_From = 0.41969;
					break;
				case "MXN":
					USD_From = 0.0751;
					break;
				case "CNY":
					USD_From = 0.1629;
					break;
				case "TRY":
					USD_From = 0.445;
					break;
				case "TWD":
					USD_From = 0.0323;
					break;
				case "PLN":
					USD_From = 0.3049;
					break;
				case "CZK":
					USD_From = 0.0463;
					break;
				case "ISK":
					USD_From = 0.008288;
					break;
			}
			return USD_From;
		}
	}
}
