/*
 * Extends the KeywordSvc client with the AddRelatedFeed operation, which sends a URL and returns
 * the integer id the service answers with. The call carries the client info header held in the
 * field below.
 */
namespace SelreLix.KeywordService {
    using System.Web.Services.Protocols;
    
    
    public partial class KeywordSvc {
        
        /// <summary>
        /// Sent as the SOAP header of each call whose SoapHeader attribute names this field; set
        /// its values before calling.
        /// </summary>
        public global::SelreLix.ClientInfoHeader ClientInfoHeaderValue = new global::SelreLix.ClientInfoHeader();
        
        /// <remarks>The "related to a URL" smart feed, in the same id space as AddFeed's keyword feeds.</remarks>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ClientInfoHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://services.garbebex.com/ngws/AddRelatedFeed", RequestNamespace="http://services.garbebex.com/ngws/", ResponseNamespace="http://services.garbebex.com/ngws/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddRelatedFeed(string url) {
            object[] results = this.Invoke("AddRelatedFeed", new object[] {
                        url});
            return ((int)(results[0]));
        }
    }
}
