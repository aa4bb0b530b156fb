using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

#pragma warning disable 1591

namespace SelreLix.KeywordService
{
    #region AddFeed
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void AddFeedCompletedEventHandler(object sender, AddFeedCompletedEventArgs e);
    #endregion

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void DeleteFeedCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    #region GetKeywordFeedList
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetKeywordFeedListCompletedEventHandler(object sender, GetKeywordFeedListCompletedEventArgs e);
    #endregion
}

#pragma warning restore 1591
