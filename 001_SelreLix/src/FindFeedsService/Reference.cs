using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

#pragma warning disable 1591

namespace SelreLix.FindFeedsService
{
    #region SearchForFeeds
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void SearchForFeedsCompletedEventHandler(object sender, SearchForFeedsCompletedEventArgs e);
    #endregion

    #region SearchForFeedsWithWhitelist
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void SearchForFeedsWithWhitelistCompletedEventHandler(object sender, SearchForFeedsWithWhitelistCompletedEventArgs e);
    #endregion
}

#pragma warning restore 1591
