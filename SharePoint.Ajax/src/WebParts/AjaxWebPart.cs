using System.Web.UI.WebControls.WebParts;

namespace SharePoint.Ajax.WebParts
{
    /// <summary>
    /// A web part of the AJAX library; its type keys the window.spWebUrl script block that
    /// AjaxRuntimeControl registers once per page.
    /// </summary>
    public class AjaxWebPart : WebPart
    {
    }
}
