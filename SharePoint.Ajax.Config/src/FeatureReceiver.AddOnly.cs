/*
 * Adds a ScriptResource.axd HTTP handler entry to the web.config of the web application that hosts
 * the activated feature. FeatureActivated finds that application through the feature's parent,
 * either a site collection or a single web, and passes it to AddAjaxHandlerToWebConfig with
 * removal off. That method builds one owner-tagged modification, adds or removes it, saves the
 * application and then applies pending modifications through the farm's web service.
 */
using System;
using System.Security.Permissions;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace SharePoint.Ajax.Config {
    [PermissionSet(SecurityAction.Demand)]
    public sealed partial class FeatureReceiver : SPFeatureReceiver {
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureActivated(SPFeatureReceiverProperties properties) {
            if (properties == null) {
                throw new ArgumentNullException("properties");
            }
            // Stays null when the parent is neither an SPSite nor an SPWeb, so activation then
            // ends in the FileNotFoundException below.
            SPWebApplication app = null;
            SPSite site = properties.Feature.Parent as SPSite;
            if (site == null) {
                SPWeb targetWeb = properties.Feature.Parent as SPWeb;
                if (targetWeb != null) {
                    app = targetWeb.Site.WebApplication;
                }
            } else {
                app = site.WebApplication;
            }
            bool removeModification = false;
            if(app != null) {
                AddAjaxHandlerToWebConfig(app, removeModification);
            } else {
                throw new System.IO.FileNotFoundException();
            }
        }
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties) {
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureInstalled(SPFeatureReceiverProperties properties) {
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties) {
        }
        public static void AddAjaxHandlerToWebConfig(SPWebApplication app, bool removeModification) {
            // The name is an XPath match for the handler node under the given path, so
            // EnsureChildNode can find an existing node rather than add a duplicate on repeated
            // activation.
            SPWebConfigModification modification = new SPWebConfigModification("add[@path='ScriptResource.axd']", "configuration/system.web/httpHandlers");
            modification.Owner = "SharePoint.Ajax";
            modification.Sequence = 0;
            modification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode;
            modification.Value = ScriptResource;

            if (removeModification) {
                app.WebConfigModifications.Remove(modification);
            } else {
                app.WebConfigModifications.Add(modification);
            }
            // Saves the web application, as only saved modifications are written out.
            app.Update();
            // Applies the saved modifications to the web.config files, which is why the Update
            // call must come first.
            SPFarm.Local.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
        }
    }
}
