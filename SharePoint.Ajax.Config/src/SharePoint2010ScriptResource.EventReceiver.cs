/*
 * Adds or removes an ASP.NET AJAX httpHandlers entry in the web.config of the web application that
 * hosts this feature, as the feature is activated or deactivated. Both events go through
 * AddOrRemoveHandler, which finds the web application from the feature's parent and passes it to
 * AddAjaxHandlerToWebConfig. That method builds one modification identified by owner, name and
 * path. It then adds it or removes matching stored entries, saves the web application, and applies
 * the changes across the farm. Install and uninstall do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace SharePoint.Ajax.Config
{
    /// <summary>
    /// ASP.NET AJAX handler config via a SharePoint feature
    /// </summary>
    [PermissionSet(SecurityAction.Demand)]
    public sealed partial class FeatureReceiver : SPFeatureReceiver
    {
        private void AddOrRemoveHandler(SPFeatureReceiverProperties properties, bool removeModification)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            SPWebApplication app = null;

            // A site-collection-scoped feature has an SPSite parent, and a web-scoped one has an
            // SPWeb parent. Any other parent leaves app null.
            SPSite site = properties.Feature.Parent as SPSite;

            if (site != null)
            {
                app = site.WebApplication;
            }
            else
            {
                SPWeb web = properties.Feature.Parent as SPWeb;

                if (web != null)
                {
                    app = web.Site.WebApplication;
                }
            }

            // Reached when the parent is neither an SPSite nor an SPWeb.
            if (app == null)
                throw new FileNotFoundException();

            AddAjaxHandlerToWebConfig(app, removeModification);
        }

        public static void AddAjaxHandlerToWebConfig(SPWebApplication app, bool removeModification)
        {
            // Name is an XPath predicate that EnsureChildNode uses to find or create the add
            // element whose path is ScriptResource.axd. Value holds the XML from ScriptResource.
            SPWebConfigModification modification = new SPWebConfigModification
                                                       {
                                                           Path =
                                                               "configuration/system.web/httpHandlers",
                                                           Name = "add[@path='ScriptResource.axd']",
                                                           Owner = "SharePoint.Ajax",
                                                           Sequence = 0,
                                                           Type =
                                                               SPWebConfigModification.SPWebConfigModificationType.
                                                               EnsureChildNode,
                                                           Value = ScriptResource
                                                       };

            if (removeModification)
            {
                // Enumerates a copy, because removing from the collection while enumerating it
                // would invalidate its enumerator.
                foreach (SPWebConfigModification existing in new List<SPWebConfigModification>(app.WebConfigModifications))
                {
                    // Only Owner, Name and Path are compared, so a matching entry is removed even
                    // if its Value or Sequence differ.
                    if (existing.Owner == modification.Owner && existing.Name == modification.Name && existing.Path == modification.Path)
                        app.WebConfigModifications.Remove(existing);
                }
            }
            else
            {
                app.WebConfigModifications.Add(modification);
            }
            // Persists the changed modification collection on the web application; without it the
            // entry is not saved, nor applied.
            app.Update();
            // Writes the stored modifications into the web.config files of the farm's web
            // applications.
            SPFarm.Local.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            // True selects removal in AddAjaxHandlerToWebConfig.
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
        public override void FeatureInstalled(SPFeatureReceiverProperties properties){}

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties){}
    }
}
