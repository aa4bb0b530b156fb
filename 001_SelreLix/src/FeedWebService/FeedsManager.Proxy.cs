namespace SelreLix.FeedWebService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks>No web method of this service is called by the add-in.</remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="FeedsManagerSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class FeedsManager : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public FeedsManager() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_FeedWebService_FeedsManager;
        }
    }
    
    public partial class GetFeedContentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetFeedContentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetFeedInfoSummaryFromXmlUrlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetFeedInfoSummaryFromXmlUrlCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetNewsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetNewsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
