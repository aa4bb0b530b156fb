/*
 * Records web service calls as XML. The constructor reopens an existing log or starts an empty
 * one. Each AddWSCallToLog call adds a WebServiceCall element under the WebServiceLog root held in
 * memory. CloseLogFile writes the whole document to the file, so nothing reaches disk before it.
 */
using System;
using System.Xml;

namespace QuabeRex
{
    public class WebServiceLogger
    {
        XmlDocument xmlLog;
        XmlNode xnLogRoot;
        String logFileName;

        readonly String WEB_SERVICE_LOG = "WebServiceLog";
        readonly String WEB_SERVICE_CALL = "WebServiceCall";
        readonly String WEB_SERVICE_URL = "WebServiceUrl";
        readonly String WEB_SERVICE_REQUEST = "WebServiceRequest";
        readonly String WEB_SERVICE_RESPONSE = "WebServiceResponse";

        public WebServiceLogger(String logFileName, bool append)
        {
            this.logFileName = logFileName;
            
            bool createNew = !append;

            // If the load fails or the file has no WebServiceLog root element, a fresh empty
            // document is used, and saving replaces the old file.
            if (append)
            {
                try
                {
                    xmlLog = new XmlDocument();
                    xmlLog.Load(logFileName);
                    xnLogRoot = xmlLog.SelectSingleNode(WEB_SERVICE_LOG);

                    if (xnLogRoot == null)
                        createNew = true;
                }
                catch
                {
                    createNew = true;
                }
            }

            if (createNew)
            {
                this.xmlLog = new XmlDocument();
                this.xnLogRoot = xmlLog.CreateElement(WEB_SERVICE_LOG);
            }
        }

        public void AddWSCallToLog(String url, String request, String response)
        {
            XmlNode xnWSCall = xmlLog.CreateElement(WEB_SERVICE_CALL);
            
            XmlNode xnURL = xmlLog.CreateElement(WEB_SERVICE_URL);
            XmlNode xtURL = xmlLog.CreateTextNode(url);
            xnURL.AppendChild(xtURL);

            XmlNode xnRequest = xmlLog.CreateElement(WEB_SERVICE_REQUEST);
            XmlNode xnResponse = xmlLog.CreateElement(WEB_SERVICE_RESPONSE);
            
            // CDATA keeps the request and response text, such as XML payloads, verbatim instead of
            // escaping its markup characters.
            XmlNode xdRequest = xmlLog.CreateCDataSection(request);
            xnRequest.AppendChild(xdRequest);

            XmlNode xdResponse = xmlLog.CreateCDataSection(response);
            xnResponse.AppendChild(xdResponse);

            xnWSCall.AppendChild(xnURL);
            xnWSCall.AppendChild(xnRequest);
            xnWSCall.AppendChild(xnResponse);

            xnLogRoot.AppendChild(xnWSCall);
        }

        public void CloseLogFile()
        {
            // For a new log, this is where the root joins the document; for a loaded log, the root
            // is already its child.
            xmlLog.AppendChild(xnLogRoot);
            xmlLog.Save(logFileName);
        }        
    }
}
