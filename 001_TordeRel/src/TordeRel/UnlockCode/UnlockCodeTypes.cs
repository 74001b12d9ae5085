/*
 * Data for unlock codes: product identity and version, request data with a seed, and unlock kinds
 * ranging from currency grants to level unlocks.
 */
namespace TordeRel.UnlockCode
{
	public struct ProductInfo
	{
		public int appID;
		public int appVersionMajor;
		public int appVersionMinor;
		public string productLine;
		public int codeVersion;
	}

	public struct RequestCodeData
	{
		public int appID;
		public int appVersionMajor;
		public int appVersionMinor;
		public int seed;
	}

	public enum UnlockType
	{
		eGiveCurrency,
		eGiveCurrencyX1000,
		eGiveCurrencyX1000000,
		eUnlockAllUntilLevel,
		eUnlockLevel,
		eUnlockSpecial
	}
}
