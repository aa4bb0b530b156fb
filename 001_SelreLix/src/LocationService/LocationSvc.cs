namespace SelreLix.LocationService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LocationSvcSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class LocationSvc : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public global::SelreLix.ClientInfoHeader ClientInfoHeaderValue = new global::SelreLix.ClientInfoHeader();
        
        /// <remarks/>
        public LocationSvc() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_LocationService_LocationSvc;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/GetLocations", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetLocations() {
            object[] results = this.Invoke("GetLocations", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/CreateLocation", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CreateLocation(string name) {
            object[] results = this.Invoke("CreateLocation", new object[] {
                        name});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/AddSubscription", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddSubscription(int locationId, int feedId) {
            this.Invoke("AddSubscription", new object[] {
                        locationId,
                        feedId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/RemoveSubscription", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveSubscription(int locationId, int feedId) {
            this.Invoke("RemoveSubscription", new object[] {
                        locationId,
                        feedId});
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public partial class CreateLocationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal CreateLocationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public int Result { get { this.RaiseExceptionIfNecessary(); return ((int)(this.results[0])); } }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public partial class GetLocationsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal GetLocationsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string[] Result { get { this.RaiseExceptionIfNecessary(); return ((string[])(this.results[0])); } }
    }
    
    // A web method that nothing in the add-in calls: only its event arguments, which the delegate names.
    public partial class GetUnreadCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetUnreadCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
