namespace SelreLix.ClientProductInfoService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ClientProductInfoSoap", Namespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx")]
    public class ClientProductInfo : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback TestSoapHeadersOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckForUpdatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserForLicenseKeyOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public global::SelreLix.ClientInfoHeader ClientInfoHeaderValue = new global::SelreLix.ClientInfoHeader();
        
        /// <remarks/>
        public ClientProductInfo() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_ClientProductInfoService_ClientProductInfo;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event TestSoapHeadersCompletedEventHandler TestSoapHeadersCompleted;
        
        /// <remarks/>
        public event CheckForUpdatesCompletedEventHandler CheckForUpdatesCompleted;
        
        /// <remarks/>
        public event GetUserForLicenseKeyCompletedEventHandler GetUserForLicenseKeyCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.example/ngws/ClientProductInfo.asmx/TestSoapHeaders", RequestNamespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx", ResponseNamespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string TestSoapHeaders() {
            object[] results = this.Invoke("TestSoapHeaders", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void TestSoapHeadersAsync() {
            this.TestSoapHeadersAsync(null);
        }
        
        /// <remarks/>
        public void TestSoapHeadersAsync(object userState) {
            if ((this.TestSoapHeadersOperationCompleted == null)) {
                this.TestSoapHeadersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestSoapHeadersOperationCompleted);
            }
            this.InvokeAsync("TestSoapHeaders", new object[0], this.TestSoapHeadersOperationCompleted, userState);
        }
        
        private void OnTestSoapHeadersOperationCompleted(object arg) {
            if ((this.TestSoapHeadersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TestSoapHeadersCompleted(this, new TestSoapHeadersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.example/ngws/ClientProductInfo.asmx/CheckForUpdates", RequestNamespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx", ResponseNamespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CheckForUpdates(string productName, string versionName, string includeBetaReleases) {
            object[] results = this.Invoke("CheckForUpdates", new object[] {
                        productName,
                        versionName,
                        includeBetaReleases});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void CheckForUpdatesAsync(string productName, string versionName, string includeBetaReleases) {
            this.CheckForUpdatesAsync(productName, versionName, includeBetaReleases, null);
        }
        
        /// <remarks/>
        public void CheckForUpdatesAsync(string productName, string versionName, string includeBetaReleases, object userState) {
            if ((this.CheckForUpdatesOperationCompleted == null)) {
                this.CheckForUpdatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckForUpdatesOperationCompleted);
            }
            this.InvokeAsync("CheckForUpdates", new object[] {
                        productName,
                        versionName,
                        includeBetaReleases}, this.CheckForUpdatesOperationCompleted, userState);
        }
        
        private void OnCheckForUpdatesOperationCompleted(object arg) {
            if ((this.CheckForUpdatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckForUpdatesCompleted(this, new CheckForUpdatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.example/ngws/ClientProductInfo.asmx/GetUserForLicenseKey", RequestNamespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx", ResponseNamespace="http://services.garbebex.example/ngws/ClientProductInfo.asmx", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUserForLicenseKey(string licenseKey, string organization) {
            object[] results = this.Invoke("GetUserForLicenseKey", new object[] {
                        licenseKey,
                        organization});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetUserForLicenseKeyAsync(string licenseKey, string organization) {
            this.GetUserForLicenseKeyAsync(licenseKey, organization, null);
        }
        
        /// <remarks/>
        public void GetUserForLicenseKeyAsync(string licenseKey, string organization, object userState) {
            if ((this.GetUserForLicenseKeyOperationCompleted == null)) {
                this.GetUserForLicenseKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserForLicenseKeyOperationCompleted);
            }
            this.InvokeAsync("GetUserForLicenseKey", new object[] {
                        licenseKey,
                        organization}, this.GetUserForLicenseKeyOperationCompleted, userState);
        }
        
        private void OnGetUserForLicenseKeyOperationCompleted(object arg) {
            if ((this.GetUserForLicenseKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserForLicenseKeyCompleted(this, new GetUserForLicenseKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TestSoapHeadersCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal TestSoapHeadersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CheckForUpdatesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CheckForUpdatesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetUserForLicenseKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUserForLicenseKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
