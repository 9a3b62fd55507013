using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace SharePoint.Ajax.Config
{
	/// <summary>
	/// This custom feature receiver is how the AJAX handler is added to the web.config
	/// </summary>
	public class FeatureReceiver : SPFeatureReceiver 
	{
		// The ScriptResource that must be added to the web.config
		public const string ScriptResource = @"<add verb=""GET,HEAD"" path=""ScriptResource.axd"" type=""System.Web.Handlers.ScriptResourceHandler, System.Web.Extensions, Version=1.0.61025.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"" validate=""false""/>";

		/// <summary>
		/// Nothing is removed here, so the handler entry stays in the configuration after
		/// deactivation.
		/// </summary>
		public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
		{
			//no code here
		}

		public override void FeatureInstalled(SPFeatureReceiverProperties properties)
		{
			//no code here
		}

		public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
		{ 
			//no code here
		}

		/// <summary>
		/// The web config modification must be set on the web application.
		/// This method will handle getting the web application from the properties.
		/// </summary>
		public override void FeatureActivated(SPFeatureReceiverProperties properties)
		{
			SPWebApplication app = null;

			//check if the feature is at the site collection level
			SPSite parent = properties.Feature.Parent as SPSite;
			// A feature scoped to a site collection has it as parent; otherwise a web-scoped
			// parent is tried before giving up.
			if (parent == null)
			{
				//check if the feature is at the web level
				SPWeb w = properties.Feature.Parent as SPWeb;
				if (w != null)
                    app = w.Site.WebApplication;
			}
			else
                app = parent.WebApplication;

			const bool removeModification = false;

			// Any other scope, such as farm or web application, leaves app null and fails
			// activation here.
			if (app != null)
				AddAjaxHandlerToWebConfig(app, removeModification);
			else
				throw new ApplicationException("Could not locate a web application");
		}

		/// <summary>
		/// This method adds the ScriptResource to the web.config
		/// </summary>
        public static void AddAjaxHandlerToWebConfig(SPWebApplication app, bool removeModification)
        {
			//you need the modification object and then add it or remove it
            SPWebConfigModification ajaxHandler = new SPWebConfigModification("add[@path='ScriptResource.axd']", "configuration/system.web/httpHandlers");
            // Remove matches on the owner as well as the name and path, so the same owner string
            // is needed to remove this entry later.
            ajaxHandler.Owner = "SharePoint.Ajax";
            ajaxHandler.Sequence = 0;
            // EnsureChildNode adds the add element only when no node under httpHandlers matches
            // the name XPath, so running this twice leaves one entry.
            ajaxHandler.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode;
            // The path attribute here must match the one in the XPath name, or each apply would
            // add another copy.
            ajaxHandler.Value = ScriptResource;
            if (removeModification)
                app.WebConfigModifications.Remove(ajaxHandler);
            else
                app.WebConfigModifications.Add(ajaxHandler);

            //save the web application, as only saved modifications are applied
            app.Update();

			//apply the modifications through the web service
            SPFarm.Local.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
        }
	}
}
