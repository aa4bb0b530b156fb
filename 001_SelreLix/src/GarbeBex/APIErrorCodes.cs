/*
 * Holds a single static read-only error code string; instances carry no state.
 */
namespace GarbeBex
{
	internal class APIErrorCodes
	{
		public APIErrorCodes()
		{
		}

		public static readonly string SUBSCRIPTION_ALREADY_EXISTS = "FFFFD7C4";
	}
}
