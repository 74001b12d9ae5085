/*
 * Enums for analytics calls. Each one starts with Undefined, so a default-initialized value is
 * Undefined.
 */
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}

	public enum GAGender
	{
		Undefined,
		male,
		female
	}

	public enum GAProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}

	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}
}
