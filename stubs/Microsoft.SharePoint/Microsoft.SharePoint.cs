// A stand-in for SharePoint's object model (Microsoft.SharePoint, .Utilities, .Security), which
// can't be had here: only the members that this project's code and its example host call.
using System;
using System.Security;
using System.Security.Permissions;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Base of a feature's receiver; SharePoint creates it from the feature's ReceiverAssembly and
    /// ReceiverClass and calls it as the feature changes state.
    /// </summary>
    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);
        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);
        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);
        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
        public SPFeatureDefinition Definition { get; set; }
    }

    public class SPFeature
    {
        /// <summary>The object of the feature's scope: an SPWeb, SPSite, SPWebApplication or SPFarm.</summary>
        public object Parent { get; set; }
    }

    public class SPFeatureDefinition
    {
        /// <summary>The solution that packages the feature.</summary>
        public Guid SolutionId { get; set; }
    }

    /// <summary>A site collection.</summary>
    public class SPSite
    {
        public SPWebApplication WebApplication { get; set; }
    }

    public class SPWeb
    {
        public SPSite Site { get; set; }
        public string Url { get; set; }
    }

    /// <summary>The SharePoint context of the current HTTP request.</summary>
    public class SPContext
    {
        public SPWeb Web { get; private set; }

        /// <summary>Null outside a request; its web's URL is that of the request's application.</summary>
        public static SPContext Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null) return null;
                HttpRequest request = context.Request;
                string url = request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath;
                return new SPContext { Web = new SPWeb { Url = url } };
            }
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPEncode
    {
        /// <summary>Encodes a string for use inside a JavaScript string literal.</summary>
        public static string ScriptEncode(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }
    }
}

namespace Microsoft.SharePoint.Security
{
    /// <summary>
    /// The declarative permission that the receivers carry. Mono does not enforce code access
    /// security, and there is no SharePoint permission to grant here, so it makes none.
    /// </summary>
    public sealed class SharePointPermissionAttribute : CodeAccessSecurityAttribute
    {
        public SharePointPermissionAttribute(SecurityAction action) : base(action)
        {
        }

        public bool ObjectModel { get; set; }

        public override IPermission CreatePermission()
        {
            return null;
        }
    }
}
