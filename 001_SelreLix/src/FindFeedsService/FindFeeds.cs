namespace SelreLix.FindFeedsService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="FindFeedsSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class FindFeeds : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public FindFeeds() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_FindFeedsService_FindFeeds;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/SearchForFeeds", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FeedInfo[] SearchForFeeds(string searchTerms) {
            object[] results = this.Invoke("SearchForFeeds", new object[] {
                        searchTerms});
            return ((FeedInfo[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    public partial class FeedInfo {
        public string Title { get; set; }
        public string Description { get; set; }
        public string XmlUrl { get; set; }
        public string HtmlUrl { get; set; }
        public int SubscriberCount { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public partial class SearchForFeedsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SearchForFeedsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FeedInfo[] Result { get { this.RaiseExceptionIfNecessary(); return ((FeedInfo[])(this.results[0])); } }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public partial class SearchForFeedsWithWhitelistCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SearchForFeedsWithWhitelistCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FeedInfo[] Result { get { this.RaiseExceptionIfNecessary(); return ((FeedInfo[])(this.results[0])); } }
    }
}
