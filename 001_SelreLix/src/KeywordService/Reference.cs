namespace SelreLix.KeywordService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="KeywordSvcSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class KeywordSvc : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetKeywordFeedListOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteFeedOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddFeedOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public KeywordSvc() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_KeywordService_KeywordSvc;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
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
        public event GetKeywordFeedListCompletedEventHandler GetKeywordFeedListCompleted;
        
        /// <remarks/>
        public event DeleteFeedCompletedEventHandler DeleteFeedCompleted;
        
        /// <remarks/>
        public event AddFeedCompletedEventHandler AddFeedCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/GetKeywordFeedList", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public KeywordFeedInfo[] GetKeywordFeedList() {
            object[] results = this.Invoke("GetKeywordFeedList", new object[0]);
            return ((KeywordFeedInfo[])(results[0]));
        }
        
        /// <remarks/>
        public void GetKeywordFeedListAsync() {
            this.GetKeywordFeedListAsync(null);
        }
        
        /// <remarks/>
        public void GetKeywordFeedListAsync(object userState) {
            if ((this.GetKeywordFeedListOperationCompleted == null)) {
                this.GetKeywordFeedListOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetKeywordFeedListOperationCompleted);
            }
            this.InvokeAsync("GetKeywordFeedList", new object[0], this.GetKeywordFeedListOperationCompleted, userState);
        }
        
        private void OnGetKeywordFeedListOperationCompleted(object arg) {
            if ((this.GetKeywordFeedListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetKeywordFeedListCompleted(this, new GetKeywordFeedListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/DeleteFeed", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteFeed(int feedId) {
            this.Invoke("DeleteFeed", new object[] {
                        feedId});
        }
        
        /// <remarks/>
        public void DeleteFeedAsync(int feedId) {
            this.DeleteFeedAsync(feedId, null);
        }
        
        /// <remarks/>
        public void DeleteFeedAsync(int feedId, object userState) {
            if ((this.DeleteFeedOperationCompleted == null)) {
                this.DeleteFeedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteFeedOperationCompleted);
            }
            this.InvokeAsync("DeleteFeed", new object[] {
                        feedId}, this.DeleteFeedOperationCompleted, userState);
        }
        
        private void OnDeleteFeedOperationCompleted(object arg) {
            if ((this.DeleteFeedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteFeedCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/AddFeed", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddFeed(string keyword) {
            object[] results = this.Invoke("AddFeed", new object[] {
                        keyword});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddFeedAsync(string keyword) {
            this.AddFeedAsync(keyword, null);
        }
        
        /// <remarks/>
        public void AddFeedAsync(string keyword, object userState) {
            if ((this.AddFeedOperationCompleted == null)) {
                this.AddFeedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddFeedOperationCompleted);
            }
            this.InvokeAsync("AddFeed", new object[] {
                        keyword}, this.AddFeedOperationCompleted, userState);
        }
        
        private void OnAddFeedOperationCompleted(object arg) {
            if ((this.AddFeedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddFeedCompleted(this, new AddFeedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1318")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    public partial class KeywordFeedInfo {
        
        private int feedIDField;
        
        private string keywordField;
        
        /// <remarks/>
        public int FeedID {
            get {
                return this.feedIDField;
            }
            set {
                this.feedIDField = value;
            }
        }
        
        /// <remarks/>
        public string Keyword {
            get {
                return this.keywordField;
            }
            set {
                this.keywordField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetKeywordFeedListCompletedEventHandler(object sender, GetKeywordFeedListCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetKeywordFeedListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetKeywordFeedListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public KeywordFeedInfo[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((KeywordFeedInfo[])(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void DeleteFeedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void AddFeedCompletedEventHandler(object sender, AddFeedCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AddFeedCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AddFeedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
}
