namespace SelreLix.AsyncResultService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.312")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AsyncResultSvcSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class AsyncResultSvc : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public global::SelreLix.ClientInfoHeader ClientInfoHeaderValue = new global::SelreLix.ClientInfoHeader();
        
        /// <remarks/>
        public AsyncResultSvc() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_AsyncResultService_AsyncResultSvc;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/GetStatus", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetStatus(int handle) {
            object[] results = this.Invoke("GetStatus", new object[] {
                        handle});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/GetResults", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetResults(int handle) {
            object[] results = this.Invoke("GetResults", new object[] {
                        handle});
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.312")]
    public partial class GetResultsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetResultsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public System.Xml.XmlNode Result { get { this.RaiseExceptionIfNecessary(); return ((System.Xml.XmlNode)(this.results[0])); } }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.312")]
    public partial class GetStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
}
