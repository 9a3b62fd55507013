/*
 * Sets up the client-side AJAX runtime for a SharePoint page. AtlasScriptManager finds or creates
 * the page's ScriptManager. Child-control creation adds the three library scripts to it, plus a
 * startup check that alerts when the AJAX client library did not load. Pre-render publishes the
 * current web's URL as window.spWebUrl.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using SharePoint.Ajax.WebParts;

namespace SharePoint.Ajax
{
    public class AjaxRuntimeControl : WebControl
    {
        /// <summary>
        /// Cached result of AtlasScriptManager; it stays null until the property is first read.
        /// </summary>
        private ScriptManager scriptMan;
        private const string WebInitScriptKey = "SharePoint.Ajax.WebParts.WebInit";
        private const string WebInitScriptFormat = "window.spWebUrl = '{0}';";

        public ScriptManager AtlasScriptManager
        {
            get
            {
                // ASP.NET allows one ScriptManager per page, so an existing one is reused; a new
                // one is created and made a child of this control only when the page has none.
                if (scriptMan == null)
                {
                    scriptMan = ScriptManager.GetCurrent(Page);
                    if (scriptMan == null)
                    {
                        scriptMan = new ScriptManager();
                        Controls.Add(scriptMan);
                    }
                }

                return scriptMan;
            }
        }

        
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Register Scripts
            
            string scriptPath = "/_layouts/SharePoint.Ajax/SharePoint.Ajax.js?" + Utility.CacheKey;
            // As with the line above, the CacheKey query string changes with each build, so
            // browsers fetch fresh copies after a redeploy.
            string xmlComponentScriptPath = "/_layouts/SharePoint.Ajax/XmlComponent.js?" + Utility.CacheKey;
            string xhtmlComponentScriptPath = "/_layouts/SharePoint.Ajax/XHtmlComponent.js?" + Utility.CacheKey;
            
            ScriptReference scriptRef = new ScriptReference(scriptPath);
            ScriptReference xmlComponentScriptRef = new ScriptReference(xmlComponentScriptPath);
            ScriptReference xhtmlComponentScriptRef = new ScriptReference(xhtmlComponentScriptPath);
            
            AtlasScriptManager.Scripts.Add(scriptRef);
            AtlasScriptManager.Scripts.Add(xmlComponentScriptRef);
            AtlasScriptManager.Scripts.Add(xhtmlComponentScriptRef);

            //  Defend against the scripts being registered, but the ScriptResource.axd HttpHandler not being configured.
            string scriptErr = " if (typeof(Sys)=='undefined' || typeof(Sys.Application)=='undefined'){alert('The Microsoft AJAX Library has not been enabled in web.config-- ScriptResource.axd must be registered. Please see the support page at codeplex.com/sharepointajax.');}";
            // Sys or Sys.Application stays undefined when the ScriptManager's script handler is
            // not configured, so the user sees an alert instead of silent script failures.
            Page.ClientScript.RegisterStartupScript(GetType(), "Sys.Application", scriptErr, true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Add window.spWebUrl variable which points to the url of the current SPContext web.

            string webInit = string.Format(System.Globalization.CultureInfo.InvariantCulture, WebInitScriptFormat, SPEncode.ScriptEncode(SPContext.Current.Web.Url));
            // Registration is keyed by AjaxWebPart's type and a fixed key, so the block is emitted
            // once per page however many controls register it; ScriptEncode escapes the URL for
            // the single-quoted literal.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(AjaxWebPart), WebInitScriptKey, webInit, true);
        }
    }
}
