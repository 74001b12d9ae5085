/*
 * Four message states; NotSent is 0 and so is the default value.
 */
namespace FortumoPay
{
	public enum MessageStatus
	{
		NotSent,
		Pending,
		Billed,
		Failed
	}
}
