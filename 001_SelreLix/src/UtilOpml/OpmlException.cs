/*
 * Defines an OPML exception that carries only a message, plus a subclass for linked OPML.
 */
using System;

namespace SelreLix.UtilOpml
{
    public class OpmlException : Exception
    {
        public OpmlException(string message) : base(message) { }
    }

    public class LinkedOpmlException : OpmlException
    {
        public LinkedOpmlException(string message) : base (message) { }
    }
}
