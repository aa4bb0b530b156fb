using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SelreLix.PostService
{
    #region ClipItems
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void ClipItemsCompletedEventHandler(object sender, ClipItemsCompletedEventArgs e);
    #endregion

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void ClipPostsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    #region GetHighlyViewedPosts
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetHighlyViewedPostsCompletedEventHandler(object sender, GetHighlyViewedPostsCompletedEventArgs e);
    #endregion

    #region GetItems
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetItemsCompletedEventHandler(object sender, GetItemsCompletedEventArgs e);
    #endregion

    #region GetLinkCount
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetLinkCountCompletedEventHandler(object sender, GetLinkCountCompletedEventArgs e);
    #endregion

    #region GetLinks
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetLinksCompletedEventHandler(object sender, GetLinksCompletedEventArgs e);
    #endregion

    #region GetPostId
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetPostIdCompletedEventHandler(object sender, GetPostIdCompletedEventArgs e);
    #endregion

    #region RatePost
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void RatePostCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    #endregion

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void SendPostCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    #region SetState
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void SetStateCompletedEventHandler(object sender, SetStateCompletedEventArgs e);
    #endregion

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void UnClipPostsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    #region UpdatePostMetadata
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void UpdatePostMetadataCompletedEventHandler(object sender, UpdatePostMetadataCompletedEventArgs e);
    #endregion

    #region UpdatePostMetadatav2
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void UpdatePostMetadatav2CompletedEventHandler(object sender, UpdatePostMetadatav2CompletedEventArgs e);
    #endregion
}
