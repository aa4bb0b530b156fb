namespace SelreLix.PostService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="PostSvcSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class PostSvc : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public global::SelreLix.ClientInfoHeader ClientInfoHeaderValue = new global::SelreLix.ClientInfoHeader();
        
        /// <remarks/>
        public PostSvc() {
            this.Url = global::SelreLix.Properties.Settings.Default.SelreLix_PostService_PostSvc;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/ClipPosts", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ClipPosts(ClippedPost[] posts) {
            this.Invoke("ClipPosts", new object[] {
                        posts});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/UnClipPosts", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UnClipPosts(string[] postIds) {
            this.Invoke("UnClipPosts", new object[] {
                        postIds});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/SetState", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SetState(string[] readPostIds, string[] deletedPostIds, string[] unreadPostIds) {
            object[] results = this.Invoke("SetState", new object[] {
                        readPostIds,
                        deletedPostIds,
                        unreadPostIds});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/UpdatePostMetadatav2", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public FeedMetadata[] UpdatePostMetadatav2(string syncToken, FeedMetadata[] feeds) {
            object[] results = this.Invoke("UpdatePostMetadatav2", new object[] {
                        syncToken,
                        feeds});
            return ((FeedMetadata[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    public partial class PostMetadata {
        public string PostID { get; set; }
        public int State { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StateSpecified { get; set; }
        public int FlagState { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FlagStateSpecified { get; set; }
        public string UserActions { get; set; }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    public partial class FeedMetadata {
        public string FeedID { get; set; }
        public string UserActions { get; set; }
        public PostMetadata[] PostMetadata { get; set; }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    public partial class ClippedPost {
        public bool Deleted { get; set; }
        public int FolderId { get; set; }
        public string PostId { get; set; }
        public System.DateTime LastModified { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public partial class SetStateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal SetStateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public partial class UpdatePostMetadatav2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        internal UpdatePostMetadatav2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FeedMetadata[] Result { get { this.RaiseExceptionIfNecessary(); return ((FeedMetadata[])(this.results[0])); } }
    }
    
    // Web methods that nothing in the add-in calls: only their event arguments, which the delegates name.
    public partial class ClipItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal ClipItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetHighlyViewedPostsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetHighlyViewedPostsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetItemsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetItemsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetLinkCountCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetLinkCountCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetLinksCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetLinksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class GetPostIdCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal GetPostIdCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
    
    public partial class UpdatePostMetadataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        internal UpdatePostMetadataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
