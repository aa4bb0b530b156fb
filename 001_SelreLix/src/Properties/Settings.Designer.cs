namespace SelreLix.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/ClientProductInfo.asmx")]
        public string SelreLix_ClientProductInfoService_ClientProductInfo {
            get {
                return ((string)(this["SelreLix_ClientProductInfoService_ClientProductInfo"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/KeywordSvc.asmx")]
        public string SelreLix_KeywordService_KeywordSvc {
            get {
                return ((string)(this["SelreLix_KeywordService_KeywordSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedhub.example/ws/PremiumSvc.asmx")]
        public string SelreLix_PremiumService_PremiumSvc {
            get {
                return ((string)(this["SelreLix_PremiumService_PremiumSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/FindFeeds.asmx")]
        public string SelreLix_FindFeedsService_FindFeeds {
            get {
                return ((string)(this["SelreLix_FindFeedsService_FindFeeds"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/AsyncResult.asmx")]
        public string SelreLix_AsyncResultService_AsyncResultSvc {
            get {
                return ((string)(this["SelreLix_AsyncResultService_AsyncResultSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/Folder.asmx")]
        public string SelreLix_FolderService_FolderSvc {
            get {
                return ((string)(this["SelreLix_FolderService_FolderSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/Location.asmx")]
        public string SelreLix_LocationService_LocationSvc {
            get {
                return ((string)(this["SelreLix_LocationService_LocationSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/Post.asmx")]
        public string SelreLix_PostService_PostSvc {
            get {
                return ((string)(this["SelreLix_PostService_PostSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/FeedsManager.asmx")]
        public string SelreLix_FeedWebService_FeedsManager {
            get {
                return ((string)(this["SelreLix_FeedWebService_FeedsManager"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/Subscription.asmx")]
        public string SelreLix_SubscriptionService_SubscriptionSvc {
            get {
                return ((string)(this["SelreLix_SubscriptionService_SubscriptionSvc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://services.feedvendor.example/ngws/svc/AccountManagment.asmx")]
        public string GarbeBex_RestApiLibrary_AccountManagmentWebService_AccountManagment {
            get {
                return ((string)(this["GarbeBex_RestApiLibrary_AccountManagmentWebService_AccountManagment"]));
            }
        }
    }
}
