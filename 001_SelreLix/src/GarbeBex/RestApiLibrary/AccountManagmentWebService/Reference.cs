namespace GarbeBex.RestApiLibrary.AccountManagmentWebService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks>The user accounts of the online service.</remarks>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AccountManagmentSoap", Namespace="http://services.garbebex.com/ngws/")]
    public partial class AccountManagment : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public global::SelreLix.ClientInfoHeader ClientInfoHeaderValue = new global::SelreLix.ClientInfoHeader();
        
        /// <remarks/>
        public AccountManagment() {
            this.Url = global::SelreLix.Properties.Settings.Default.GarbeBex_RestApiLibrary_AccountManagmentWebService_AccountManagment;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/CreateUserAccount", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserAccount CreateUserAccount(string firstName, string lastName, string userName, string password, string emailAddress, bool allowEmailNews) {
            object[] results = this.Invoke("CreateUserAccount", new object[] {
                        firstName,
                        lastName,
                        userName,
                        password,
                        emailAddress,
                        allowEmailNews});
            return ((UserAccount)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/UpdateUserAccount", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateUserAccount(UserAccount account) {
            this.Invoke("UpdateUserAccount", new object[] {
                        account});
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://services.garbebex.com/ngws/")]
    public partial class UserAccount {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmailAddress { get; set; }
        public bool AllowEmailNews { get; set; }
    }
}
