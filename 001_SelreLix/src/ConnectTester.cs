/*
 * Checks network reachability and the configured service's credentials, by sending plain HTTP
 * requests and calling generated web service proxies. HTTP failures go through CheckStatusCode,
 * which turns selected status codes into NGConnectionException with a message key. SOAP faults go
 * through CheckSoapException, which turns account-related faults into NGSoapHeaderException. Every
 * Test method reports a problem by throwing, while ValidateGarbebexCredentials returns a bool.
 */
using System;
using System.Web.Services.Protocols;
using System.Net;

using SelreLix;

namespace SelreLix
{
    public class ConnectTester
    {
    	public static readonly string YAHOO_URL = "http://www.yahoo.com";
    	public static readonly string GOOGLE_URL = "http://www.google.com";

        public ConnectTester()
        {
        }

		public static void TestYahooConnection()
		{
			TestNonCredentialedConnection(ConnectTester.YAHOO_URL, "HEAD");
		}

		public static void TestGoogleConnection()
		{
			TestNonCredentialedConnection(ConnectTester.GOOGLE_URL, "HEAD");
		}

        public static void TestSoapHeaders()
        {
            try
            {
                ClientProductInfoService.ClientProductInfo clientProductInfoService = new ClientProductInfoService.ClientProductInfo();
                Uri uri = new Uri(clientProductInfoService.Url);
                clientProductInfoService.Url = ConfigInfo.NGOSBaseURL.Substring(0, ConfigInfo.NGOSBaseURL.Length - 1) + uri.PathAndQuery;
                clientProductInfoService.TestSoapHeaders();
            }
            catch (SoapException soapEx)
            {
                ConnectTester.CheckSoapException(soapEx);
                // Reached when CheckSoapException returns without throwing, meaning the fault text
                // lacks the soap action phrase, so the original fault goes on up.
                throw soapEx;
            }
            return;
        }

        /// <summary>
        /// Sends an anonymous request and returns normally for any status that CheckStatusCode
        /// leaves unmapped, and for a 401, since that still shows the server answered.
        /// </summary>
        public static void TestNonCredentialedConnection(string url, string method)
        {
        	HttpWebResponse resp = null;
        	try
			{
				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
				// Without following redirects, a 3xx such as 305 comes back as the response itself
				// and can be mapped by CheckStatusCode.
				req.AllowAutoRedirect = false;
				req.Method = method;
				
				resp = (HttpWebResponse)req.GetResponse();
				ConnectTester.CheckStatusCode(resp.StatusCode, resp.StatusDescription, null);
			}
			catch(WebException ex)
			{
				HttpWebResponse errorResponse = (HttpWebResponse)(ex.Response);
				if(errorResponse != null)
				{
					// Counted as success here because this probe sends no credentials, so a
					// credential challenge proves the host is reachable.
					if(errorResponse.StatusCode == HttpStatusCode.Unauthorized)
					{
						return;
					}
					else
					{
						CheckStatusCode(errorResponse.StatusCode, errorResponse.StatusDescription, ex);
					}
				}
				// Covers failures with no HTTP response, such as name lookup or connect errors,
				// and statuses that CheckStatusCode does not map.
				throw ex;
			}
			finally
			{
				// The response is closed on every path, so repeated probes do not hold pooled
				// connections open.
				if(resp != null)
					resp.Close();
			}
        }
        
        public static void TestGarbeBexServicesConnection()
        {
        	try
        	{
                FindFeedsService.FindFeeds findFeeds = new FindFeedsService.FindFeeds();
                Uri uri = new Uri(findFeeds.Url);
                findFeeds.Url = ConfigInfo.NGOSBaseURL.Substring(0, ConfigInfo.NGOSBaseURL.Length - 1) + uri.PathAndQuery;
                // Uses GET against the service endpoint, so a 401 from it counts as reachable.
                TestNonCredentialedConnection(findFeeds.Url, "GET");        		
        	}
        	catch(WebException ex)
        	{
				if(ex.Response != null)
				{
					CheckStatusCode(((HttpWebResponse)ex.Response).StatusCode, ((HttpWebResponse)ex.Response).StatusDescription, ex);
				}
				throw ex;			
			}        	
        	
        }

        public static void TestGarbeBexCredentials()
        {
			try
			{
				// A 401 here is mapped to NGConExcpt401 rather than ignored, because this call
				// does carry credentials.
				WebServiceManager.GetLocations();
			}
        	catch(WebException ex)
			{
				if(ex.Response != null)
				{
					CheckStatusCode(((HttpWebResponse)ex.Response).StatusCode, ((HttpWebResponse)ex.Response).StatusDescription, ex);
				}
				throw ex;
			}
        }

        public static void CheckSoapException(SoapException exSoap)
        {
            // The check needs the phrase after position 0, so a message that starts with it, or
            // lacks it, makes the method return without throwing.
            if (exSoap.Message.IndexOf("Please supply a valid soap action") > 0)
            {
                if (exSoap.Message.EndsWith("Account Expired") || exSoap.Message.IndexOf("AccountExpired") >= 0)
                {
                    throw new NGSoapHeaderException("AccountExpired", exSoap.Message, exSoap);
                }
                else if (exSoap.Message.EndsWith("Account is not authorized for activation on this product.") || exSoap.Message.IndexOf("ProductNotAuthorized") >= 0)
                {
                    throw new NGSoapHeaderException("AccountLevel", exSoap.Message, exSoap);
                }
                else
                {
                    throw exSoap;
                }
            }
        }
        
        /// <summary>
        /// Codes that are not listed, including 404, 405 and 501, return normally, and callers then
        /// treat the host as reachable.
        /// </summary>
        public static void CheckStatusCode(HttpStatusCode hsc, string statusMessage, Exception innerException)
        {
            switch(hsc)
            {
                case HttpStatusCode.BadRequest:
                    throw new NGConnectionException(hsc, "NGConExcpt400", statusMessage, innerException);
                case HttpStatusCode.BadGateway:
                    throw new NGConnectionException(hsc, "NGConExcpt502", statusMessage, innerException);
                case HttpStatusCode.Forbidden:
                    throw new NGConnectionException(hsc, "NGConExcpt403", statusMessage, innerException);
                case HttpStatusCode.GatewayTimeout:
                    throw new NGConnectionException(hsc, "NGConExcpt504", statusMessage, innerException);
                case HttpStatusCode.InternalServerError:
                    throw new NGConnectionException(hsc, "NGConExcpt500", statusMessage, innerException);
                case HttpStatusCode.ProxyAuthenticationRequired:
                    throw new NGConnectionException(hsc, "NGConExcpt407", statusMessage, innerException);
                case HttpStatusCode.RequestTimeout:
                    throw new NGConnectionException(hsc, "NGConExcpt408", statusMessage, innerException);
                case HttpStatusCode.ServiceUnavailable:
                    throw new NGConnectionException(hsc, "NGConExcpt503", statusMessage, innerException);
                case HttpStatusCode.UseProxy:
                    throw new NGConnectionException(hsc, "NGConExcpt305", statusMessage, innerException);
                case HttpStatusCode.Unauthorized:
                    throw new NGConnectionException(hsc, "NGConExcpt401", statusMessage, innerException);
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.NotImplemented:
                default:
                    break;
            }
        }

        public static bool ValidateGarbebexCredentials()
        {
            bool success = true;
            try
			{
            	// An empty username gives false without any network call, and any exception from
            	// GetLocations also gives false.
            	if(ConfigInfo.NGOSUsername.Length > 0)
            	{
            		WebServiceManager.GetLocations();
            	}
            	else
            	{
            		success = false;
            	}
            }
            catch
            {
                success = false;
            }
            return success;
        }        
    }
}
