/*
 * Adds the ScriptResource.axd HTTP handler to a SharePoint web application's web.config when the
 * feature is activated, and takes it out on deactivation. Both events go through
 * AddOrRemoveHandler, which finds the owning web application from the feature's parent.
 * AddAjaxHandlerToWebConfig then builds one web.config modification and either adds it or removes
 * the matching entries. In both cases the application is saved and the farm's content service
 * applies the pending modifications straight away.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using System.IO;

namespace SharePoint.Ajax.Config
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed class FeatureReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Written as the child node: it maps GET and HEAD requests for ScriptResource.axd to
        /// ScriptResourceHandler in System.Web.Extensions 3.5, with validate set to false.
        /// </summary>
        const string ScriptResource = "<add verb=\"GET,HEAD\" path=\"ScriptResource.axd\" type=\"System.Web.Handlers.ScriptResourceHandler, System.Web.Extensions, Version=3.5.0.0, Culture=neutral, PublicKeyToken=31BF3856AD364E35\" validate=\"false\"/>";

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            // Deactivation removes the entries that were added under this feature's owner, path
            // and name.
            bool removeModification = true;
            AddOrRemoveHandler(properties, removeModification);
        }

 
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            bool removeModification = false;
            AddOrRemoveHandler(properties, removeModification);
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }

        private void AddOrRemoveHandler(SPFeatureReceiverProperties properties, bool removeModification)
        {
            if (properties == null) throw new ArgumentNullException("properties");

            SPWebApplication app = null;
            // A site collection parent gives its web application directly, and a web parent
            // reaches it through its Site.
            SPSite site = properties.Feature.Parent as SPSite;
            if (site == null)
            {
                SPWeb web = properties.Feature.Parent as SPWeb;
                if (web != null) app = web.Site.WebApplication;
            }
            else app = site.WebApplication;

            // Any other parent, such as a web application or farm, fails both casts, leaves app
            // null and ends activation or deactivation with this exception.
            if (app == null) throw new FileNotFoundException();

            AddAjaxHandlerToWebConfig(app, removeModification);
        }
        
        public static void AddAjaxHandlerToWebConfig(SPWebApplication app, bool removeModification)
        {
            SPWebConfigModification modification = new SPWebConfigModification();
            // Path selects the httpHandlers element. Name is an XPath below it that
            // EnsureChildNode uses to find an existing add element for ScriptResource.axd, so
            // repeated activation does not add a second one.
            modification.Path = "configuration/system.web/httpHandlers";
            modification.Name = "add[@path='ScriptResource.axd']";
            modification.Sequence = 0;
            // The owner tag is one of the three values the removal branch matches on.
            modification.Owner = "SharePoint.Ajax";
            modification.Type =
                       SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode;
            modification.Value = ScriptResource;

            // Only the added object is stored on add; on removal it serves only as the key holder
            // for matching.
            if (removeModification)
            {
                // Remove compares references, so the entries this feature added are found by their
                // Owner, Name and Path.
                foreach (SPWebConfigModification existing in new List<SPWebConfigModification>(app.WebConfigModifications))
                    if (existing.Owner == modification.Owner && existing.Name == modification.Name && existing.Path == modification.Path)
                        app.WebConfigModifications.Remove(existing);
            }
            else app.WebConfigModifications.Add(modification);

            // Saves the web application so the changed modification collection is persisted;
            // only saved modifications are applied.
            app.Update();

            // For immediate application of web config change without the
            // SharePoint Timer Service restarting, run the following
            // two statements:
            SPWebService contentService = SPFarm.Local.Services.GetValue<SPWebService>();
            contentService.ApplyWebConfigModifications();
        }
    }
}
