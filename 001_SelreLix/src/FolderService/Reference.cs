using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

#pragma warning disable 1591

namespace SelreLix.FolderService
{
    #region CreateFolder
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void CreateFolderCompletedEventHandler(object sender, CreateFolderCompletedEventArgs e);
    #endregion

    #region GetClippingsFolderContents
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetClippingsFolderContentsCompletedEventHandler(object sender, GetClippingsFolderContentsCompletedEventArgs e);
    #endregion

    #region GetClippingsFolderContentsv2
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetClippingsFolderContentsv2CompletedEventHandler(object sender, GetClippingsFolderContentsv2CompletedEventArgs e);
    #endregion

    #region GetClippingsFolders
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetClippingsFoldersCompletedEventHandler(object sender, GetClippingsFoldersCompletedEventArgs e);
    #endregion

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void DeleteFolderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetFoldersCompletedEventHandler(object sender, GetFoldersCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetOrCreateFolderCompletedEventHandler(object sender, GetOrCreateFolderCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void MoveFolderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void RenameFolderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    #region SetClippingsFolderPublic
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void SetClippingsFolderPublicCompletedEventHandler(object sender, SetClippingsFolderPublicCompletedEventArgs e);
    #endregion
}

#pragma warning restore 1591
