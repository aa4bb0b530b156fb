/*
 * Runs a fixed sequence of connection checks and reports progress to a UI control through two
 * delegates, each marshalled with Control.Invoke so the suite can run off the UI thread. Each
 * check posts an attempt message, calls ConnectTester and then posts success. On failure it posts
 * a localized error, sets the shared failed flag and rethrows, which stops the sequence at the
 * first failing check. Both run methods store that exception in ExceptionCaught and signal
 * completion with the inverse of failed in their finally blocks.
 */
using System;
using System.Windows.Forms;
using SelreLix.Aggregator;

namespace SelreLix
{
    /// <summary>
    /// The flag is false for attempt and success messages, and true only for the failure messages
    /// posted from the catch blocks.
    /// </summary>
    public delegate void UpdateConnectionTestResultsDelegate(string results, bool logAsError);
    /// <summary>
    /// Receives !failed, so true means no check failed during the run.
    /// </summary>
    public delegate void ConnectionTestingCompleteDelegate(bool success);

    public class ConnectionTestSuite : GlobalizedObject
    {
        private Control parentForm = null;
        private bool failed = false;
        private UpdateConnectionTestResultsDelegate DoConnectionUpdateTestResults = null;
        private ConnectionTestingCompleteDelegate DoConnectionTestingComplete = null;
        /// <summary>
        /// Set by the run methods when a check throws, and read through ExceptionCaught once
        /// completion has been signalled.
        /// </summary>
        private Exception exceptionCaught = null;

        public Exception ExceptionCaught { get { return exceptionCaught; } }

        public ConnectionTestSuite(Control parent, 
            UpdateConnectionTestResultsDelegate updateTestResults, 
            ConnectionTestingCompleteDelegate connectTestComplete)
        {
            parentForm = parent;
            DoConnectionUpdateTestResults = updateTestResults;
            DoConnectionTestingComplete = connectTestComplete;
        }

        public void RunTests()
        {
            try 
            { 
                // Reset at the start of each run, so a reused suite reports only this run.
                failed = false;                
                TestInternetConnection();

                // The services, SOAP header and credential checks run only when subscription sync
                // is enabled; otherwise only the internet check runs.
                if(ConfigInfo.NGOSSyncSubscriptions)
                {
                    TestGarbeBexServicesConnection();
                    TestSoapHeaders();
                    TestGarbeBexCredentials();
                }
            }
            catch(Exception e)
            {
                // The exception is kept rather than propagated, so the finally block can still
                // report completion to the form.
                exceptionCaught = e;
            }
            finally
            {
                // Invoke blocks until the delegate has run on the control's thread.
                parentForm.Invoke(DoConnectionTestingComplete, new object[] {!failed});
            }
        }

        /// <summary>
        /// Meant for the welcome wizard, doesn't test any credentials besides the soap headers
        /// which are automatically and explicitly used by the wizard
        /// </summary>
        public void RunWelcomeWizardTests()
        {
            try
            {
                failed = false;
                // Same order as RunTests, except that the credential check is left out and the
                // other checks run whether or not sync is enabled.
                TestInternetConnection();
                TestGarbeBexServicesConnection();
                TestSoapHeaders();
            }
            catch (Exception e)
            {
                exceptionCaught = e;
            }
            finally
            {
                parentForm.Invoke(DoConnectionTestingComplete, new object[] { !failed });
            }
        }
        

        private void TestInternetConnection()
        {
            try
            {
                parentForm.Invoke(DoConnectionUpdateTestResults,
                    new object[]{this._S("AttemptInternetConnection"), false});

                // If this throws, the Success message is skipped and control goes straight to the
                // catch block.
                ConnectTester.TestGoogleConnection();
                
                parentForm.Invoke(DoConnectionUpdateTestResults, 
                    new object[]{this._S("Success")+"\r\n", false});
            }
            catch(Exception e)
            {
                string wrapperError = "";
                // The localized text comes from the exception's message key. For any other
                // exception type, or when the lookup returns an empty string, the raw e.Message is
                // used instead.
                if (e is NGConnectionException)
                    wrapperError = this._S(((NGConnectionException)e).GlobalizedMessageKey);

                if (wrapperError.Length == 0)
                    wrapperError = e.Message;
                
                // Framed by blank lines and flagged true so the receiver can show it as an error.
                parentForm.Invoke(DoConnectionUpdateTestResults, new object[]{"\r\n\r\n" + 
                    this._S("InternetConnectionFailed", wrapperError) + "\r\n\r\n", true});
                
                failed = true;
                // Rethrowing ends the run, so none of the later checks are attempted.
                throw e;
            }
        }
        
        private void TestGarbeBexServicesConnection()
        {
            try
            {
                parentForm.Invoke(DoConnectionUpdateTestResults,
                    new object[]{this._S("AttemptGarbeBexServicesConnection"), false});

                ConnectTester.TestGarbeBexServicesConnection();
                
                parentForm.Invoke(DoConnectionUpdateTestResults, 
                    new object[]{this._S("Success")+"\r\n", false});
            }
            catch(Exception e)
            {
                string wrapperError = "";
                if (e is NGConnectionException)
                    wrapperError = this._S(((NGConnectionException)e).GlobalizedMessageKey);

                if (wrapperError.Length == 0)
                    wrapperError = e.Message;
                
                parentForm.Invoke(DoConnectionUpdateTestResults, new object[]{"\r\n\r\n" + 
                    this._S("GarbeBexServicesConnectionFailed", wrapperError) + "\r\n\r\n", true});
                
                // Same pattern as the internet check: mark the run failed, then rethrow so the
                // remaining checks are skipped.
                failed = true;
                throw e;
            }
        }


        private void TestSoapHeaders()
        {
            try
            {
                parentForm.Invoke(DoConnectionUpdateTestResults,
                    new object[]{this._S("AttemptSoapHeaders"), false});

                ConnectTester.TestSoapHeaders();
                
                parentForm.Invoke(DoConnectionUpdateTestResults, 
                    new object[]{this._S("Success")+"\r\n", false});
            }
            catch(Exception e)
            {
                string wrapperError = "";
                if (e is NGConnectionException)
                    wrapperError = this._S(((NGConnectionException)e).GlobalizedMessageKey);

                if (wrapperError.Length == 0)
                    wrapperError = e.Message;

                parentForm.Invoke(DoConnectionUpdateTestResults, new object[]{"\r\n\r\n" + 
                    this._S("SoapHeadersFailed", wrapperError) + "\r\n\r\n", true});

                failed = true;
                throw e;
            }
        }


        private void TestGarbeBexCredentials()
        {
            try
            {
                parentForm.Invoke(DoConnectionUpdateTestResults,
                    new object[]{this._S("AttemptGarbeBexCredentials"), false});

                ConnectTester.TestGarbeBexCredentials();

                parentForm.Invoke(DoConnectionUpdateTestResults, 
                    new object[]{this._S("Success")+"\r\n", false});
            }
            catch(Exception e)
            {
                string wrapperError = "";
                if (e is NGConnectionException)
                    wrapperError = this._S(((NGConnectionException)e).GlobalizedMessageKey);

                if (wrapperError.Length == 0)
                    wrapperError = e.Message;
                
                parentForm.Invoke(DoConnectionUpdateTestResults, new object[]{"\r\n\r\n" + 
                    this._S("GarbeBexCredentialsFailed", wrapperError) + "\r\n\r\n", true});
                
                failed = true;
                // Credentials are the last check in RunTests, so this rethrow goes straight to its
                // catch and finally.
                throw e;
            }
        }
    }
}
