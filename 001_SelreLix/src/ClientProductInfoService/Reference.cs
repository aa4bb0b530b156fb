using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SelreLix.ClientProductInfoService
{
    #region CheckForUpdates
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void CheckForUpdatesCompletedEventHandler(object sender, CheckForUpdatesCompletedEventArgs e);
    #endregion

    #region GetUserForLicenseKey
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetUserForLicenseKeyCompletedEventHandler(object sender, GetUserForLicenseKeyCompletedEventArgs e);
    #endregion

    #region TestSoapHeaders
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void TestSoapHeadersCompletedEventHandler(object sender, TestSoapHeadersCompletedEventArgs e);
    #endregion
}
