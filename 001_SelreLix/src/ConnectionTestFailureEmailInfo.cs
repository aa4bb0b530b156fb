/*
 * Read-only holder for an email subject and body, both set by the constructor, which passes its
 * arguments through unchecked, so either may be null.
 */
namespace SelreLix
{
	/// <summary>
	/// A container for emailing reports of connection failures
	/// </summary>
	public class ConnectionTestFailureEmailInfo
	{
        private string subject = null;
        private string body = null;

        public ConnectionTestFailureEmailInfo(string emailSubject, string emailBody)
        {
            subject = emailSubject;
            body = emailBody;
        }

        public string EmailSubject
        {
            get { return subject; }
        }

        public string EmailBody
        {
            get { return body;  }
        }
	}
}
