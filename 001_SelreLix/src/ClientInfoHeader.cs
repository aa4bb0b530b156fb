namespace SelreLix {
    
    
    /// <remarks>The SOAP header every call to the online services carries: the product and its
    /// activation as ConfigInfo holds them.</remarks>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://services.garbebex.com/ngws/", IsNullable=false)]
    public partial class ClientInfoHeader : System.Web.Services.Protocols.SoapHeader {
        
        public string ProductName = ConfigInfo.PRODUCT_NAME;
        
        public string ProductToken = ConfigInfo.PRODUCT_TOKEN;
        
        public string Version = ConfigInfo.VersionNameWithoutBuild;
        
        public string LicenseKey = ConfigInfo.LicenseKey;
    }
}
