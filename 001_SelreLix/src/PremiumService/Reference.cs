using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;

#pragma warning disable 1591

namespace SelreLix.PremiumService
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1318")]
    public delegate void AddFeedCompletedEventHandler(object sender, AddFeedCompletedEventArgs e);
}
#pragma warning restore 1591
