using System;

namespace SelreLix.Util
{
	/// <summary>
	/// Bits of ConfigInfo.AlertOptions that turn a kind of alert on (the values of ConfigInfo.ALERT_*).
	/// </summary>
	[Flags]
	public enum AlertOptions
	{
		SHOW_REDIRECT_ALERTS = ConfigInfo.ALERT_FEED_REDIRECTED,
		SHOW_RETRIEVE_FAILED_ALERTS = ConfigInfo.ALERT_FEED_RETRIEVAL_FAILED,
		SHOW_TEST_DRIVE_WARNING_ALERTS = ConfigInfo.ALERT_TEST_DRIVE_WARNING,
		SHOW_TEST_DRIVE_REMOVED_ALERTS = ConfigInfo.ALERT_TEST_DRIVE_REMOVED
	}

	[Flags]
	public enum AlertRestrictionOptions
	{
		SyncSubscriptionRemoved = ConfigInfo.ALERT_FEED_REMOVED
	}
}
