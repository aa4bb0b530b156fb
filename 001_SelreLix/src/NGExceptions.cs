/*
 * Defines two exception types that carry only a message, one internal to the assembly, one public.
 */
using System;

namespace SelreLix
{
    internal class NGCredentialsException : Exception
    {
        public NGCredentialsException(string msg) : base(msg)
        {
        }
    }

    public class NGServiceUnavailableException : Exception
    {
        public NGServiceUnavailableException(string msg) : base(msg)
        {
        }
    }
}
