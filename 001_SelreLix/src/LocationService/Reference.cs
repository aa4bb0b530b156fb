namespace SelreLix.LocationService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.ComponentModel;

    #region AddSubscription
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void AddSubscriptionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    #endregion

    #region ChangeLocationName
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void ChangeLocationNameCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    #endregion

    #region CreateLocation
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void CreateLocationCompletedEventHandler(object sender, CreateLocationCompletedEventArgs e);
    #endregion

    #region DeleteLocation
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void DeleteLocationCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    #endregion

    #region GetLocations
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetLocationsCompletedEventHandler(object sender, GetLocationsCompletedEventArgs e);
    #endregion

    #region GetUnreadCount
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void GetUnreadCountCompletedEventHandler(object sender, GetUnreadCountCompletedEventArgs e);
    #endregion

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void RemoveSubscriptionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void UpdateCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
