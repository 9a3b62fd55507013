/*
 * Adds or removes the ScriptResource.axd entry under httpHandlers in the web.config of the web
 * application that owns the feature, following feature activation and deactivation. Both events go
 * through AddOrRemoveHandler, which finds the web application from the feature's site or web
 * parent and passes it to AddAjaxHandlerToWebConfig with a flag. That method builds one
 * SPWebConfigModification and either adds it or removes the entries that match it. It then saves
 * the web application and has the farm's web service apply pending modifications.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace SharePoint.Ajax.Config
{
    [PermissionSet(SecurityAction.Demand)]
    public sealed partial class FeatureReceiver : SPFeatureReceiver
    {
        #region Overrides of SPFeatureReceiver

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            // Passing true removes the handler entry, so deactivation undoes what activation
            // added.
            AddOrRemoveHandler(properties, true);
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // Passing false adds the entry.
            AddOrRemoveHandler(properties, false);
        }

        /// <summary>
        /// Installing and uninstalling leave web.config as it is; only activation and deactivation
        /// change it.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "properties is validated in the overriden AddOrRemoveHandler() method.")]
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {}

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "properties is validated in the overriden AddOrRemoveHandler() method.")]
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {}

        #endregion

        private void AddOrRemoveHandler(SPFeatureReceiverProperties properties, bool removeModification)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            SPWebApplication app = null;
            // the feature's parent may be a site collection
            SPSite site = properties.Feature.Parent as SPSite;

            // otherwise fall back to the web application of the parent web
            if (site == null)
            {
                var web = properties.Feature.Parent as SPWeb;
                // If the parent is neither an SPSite nor an SPWeb, app stays null.
                if (web != null) 
                    app = web.Site.WebApplication;
            }
            else
                app = site.WebApplication;

            // No web application was found, so the method stops here before anything in web.config
            // is touched.
            if (app == null)
                throw new FileNotFoundException();

            AddAjaxHandlerToWebConfig(app, removeModification);
        }

        /// <summary>
        /// Being public and static, this can be called for any web application outside a feature
        /// event.
        /// </summary>
        public static void AddAjaxHandlerToWebConfig(SPWebApplication app, bool removeModification)
        {
            // With EnsureChildNode, Name acts as the XPath under Path that locates the node
            // written from Value, so Name must match that node for the entry to be found again.
            SPWebConfigModification modification = new SPWebConfigModification
                {
                    // setup the modification "signature"
                    Owner = "SharePoint.Ajax",
                    Sequence = 0,
                    Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                    // set the modification node's value (and path)
                    Name = @"add[@path='ScriptResource.axd']",
                    Path = @"configuration/system.web/httpHandlers",
                    Value = ScriptResource
                }; // new SPWebConfigModification

            // Remove compares references, so the entries this feature added are found by their
            // Owner, Name and Path.
            if (removeModification)
            {
                // The loop runs over a copy so removing entries does not alter the sequence being
                // enumerated; every match is removed, including duplicates left by repeated
                // activation.
                foreach (var existing in new List<SPWebConfigModification>(app.WebConfigModifications))
                    if (existing.Owner == modification.Owner && existing.Name == modification.Name && existing.Path == modification.Path)
                        app.WebConfigModifications.Remove(existing);
            }
            else
                app.WebConfigModifications.Add(modification);

            // Update persists the changed WebConfigModifications collection on the web
            // application; without it the edit lasts only for this object and is not applied.
            app.Update();

            // save modifications
            SPFarm.Local.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
        }
    }
}
