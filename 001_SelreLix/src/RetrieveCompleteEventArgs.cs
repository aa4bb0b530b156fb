using System;

namespace SelreLix
{
    /// <summary>
    /// Passed when a retrieval ends; RetrieveCanceled tells whether it was stopped before
    /// finishing.
    /// </summary>
    public class RetrieveCompleteEventArgs : EventArgs
    {
        private bool retrieveCanceled;

        public bool RetrieveCanceled
        {
            get { return retrieveCanceled; }
        }

        public RetrieveCompleteEventArgs(bool retrieveCanceled)
        {
            this.retrieveCanceled = retrieveCanceled;
        }
    }
}
