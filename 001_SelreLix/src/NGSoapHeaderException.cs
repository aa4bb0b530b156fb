/*
 * Exception that stores a message key alongside the standard message and inner exception.
 */
using System;

namespace SelreLix
{
	public class NGSoapHeaderException : Exception
	{
        private string globalizedMessageKey = "";

        public NGSoapHeaderException(string gmk, string message, Exception innerException) 
            : base(message, innerException)
        {
            globalizedMessageKey = gmk;
        }
	}

}
