/*
 * Deploys the solution that contains this feature to the web application the feature is activated
 * on, unless it is already deployed there. FeatureActivated acts only when the feature's parent is
 * a web application. It then passes the definition's solution id to AddIfNeeded, which looks the
 * solution up in the farm and schedules a deployment for that one application. RemoveIfNeeded does
 * the reverse with a retraction, and the other event handlers have empty bodies.
 */
using System;
using System.Diagnostics;
using System.Security.Permissions;
using System.Collections.ObjectModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;

namespace SharePoint.Ajax.Config
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class SolutionInstaller : SPFeatureReceiver
    {
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            if (properties.Feature != null)
            {
                // Site collection, web or farm parents make this cast yield null, so activation
                // then does nothing.
                SPWebApplication webApp = properties.Feature.Parent as SPWebApplication;
                if (webApp != null)
                {
                    AddIfNeeded(webApp, properties.Definition.SolutionId);
                }
            }
        }

        private static void AddIfNeeded(SPWebApplication webApp, Guid slnGuid)
        {
            try
            {
                SPSolution slnSubject = webApp.Farm.Solutions[slnGuid];
                // If the farm lookup yields null, nothing is deployed and no error is raised.
                if (slnSubject != null)
                {
                    // Checking first keeps a repeated activation from scheduling a second
                    // deployment to the same application.
                    if (!slnSubject.DeployedWebApplications.Contains(webApp))
                    {
                        Collection<SPWebApplication> targetApps = new Collection<SPWebApplication>();
                        targetApps.Add(webApp);
                        // Schedules the deployment for the current time to this application alone,
                        // with the final argument forcing it.
                        slnSubject.Deploy(DateTime.Now, false, targetApps, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is written to debug output, and the bare throw then rethrows it
                // with its stack trace, so the activation still fails.
                Debug.WriteLine(ex);
                throw;
            }
        }

        private static void RemoveIfNeeded(SPWebApplication webApp, Guid slnGuid)
        {
            try
            {
                SPSolution slnSubject = webApp.Farm.Solutions[slnGuid];
                if (slnSubject != null)
                {
                    // Retraction is scheduled only when the solution is currently deployed to this
                    // application, and only for that application.
                    if (slnSubject.DeployedWebApplications.Contains(webApp))
                    {
                        Collection<SPWebApplication> targetApps = new Collection<SPWebApplication>();
                        targetApps.Add(webApp);
                        slnSubject.Retract(DateTime.Now, targetApps);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                throw;
            }
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }


        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }
    }
}
