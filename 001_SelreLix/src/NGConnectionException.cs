/*
 * Exception carrying the HTTP status of a failed connection and a key for a localized message.
 * ConnectionTestSuite looks up the key and falls back to Message when the lookup is empty.
 */
using System;
using System.Net;

namespace SelreLix
{
	public class NGConnectionException : Exception
	{
        private HttpStatusCode httpStatusCode = 0;
        private string globalizedMessageKey = "";


        public NGConnectionException(HttpStatusCode hsc, string gmk, string message, Exception innerException) 
            : base(message, innerException)
        {
            httpStatusCode = hsc;
            globalizedMessageKey = gmk;
        }

        public HttpStatusCode ReturnedHttpStatusCode { get { return httpStatusCode; } }
        public string GlobalizedMessageKey { get { return globalizedMessageKey; } }
	}

}
