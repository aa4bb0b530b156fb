using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

#pragma warning disable 1591

namespace SelreLix.FeedWebService
{
    #region GetFeedContent
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetFeedContentCompletedEventHandler(object sender, GetFeedContentCompletedEventArgs e);
    #endregion

    #region GetFeedInfoSummaryFromXmlUrl
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetFeedInfoSummaryFromXmlUrlCompletedEventHandler(object sender, GetFeedInfoSummaryFromXmlUrlCompletedEventArgs e);
    #endregion

    #region GetNews
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetNewsCompletedEventHandler(object sender, GetNewsCompletedEventArgs e);
    #endregion

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void MarkFeedsReadCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void MarkReadCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}

#pragma warning restore 1591
