using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using SharePoint.Ajax.WebParts;

namespace Host
{
    /// <summary>
    /// Does for the example what SharePoint does for a feature, what ASP.NET does for a page and
    /// what the tool pane's EditorZone does for a web part.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: Host.exe feature <assembly> <receiver class> <site|web|webapp|farm> <activate|deactivate>...\n" +
            "       Host.exe page <application path> [If-Modified-Since value]\n" +
            "       Host.exe edit <xml url> <xslt url>\n" +
            "       Host.exe key";

        public static int Main(string[] args)
        {
            try
            {
                string command = args.Length > 0 ? args[0] : "";
                if (command == "feature" && args.Length > 4)
                    Feature(args[1], args[2], args[3], args);
                else if (command == "page" && args.Length > 1)
                {
                    string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
                    Console.Write(PageHost.Create(folder, args[1]).Render("Default.aspx", args.Length > 2 ? args[2] : null));
                }
                else if (command == "edit" && args.Length > 2)
                    Edit(args[1], args[2]);
                else if (command == "key")
                    Console.WriteLine(BelvaLio.AllemexCache.Key);
                else
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.GetType().FullName + ": " + ex.Message);
                return 1;
            }
        }

        /// <summary>Creates the receiver as SharePoint does from a feature's ReceiverAssembly and ReceiverClass.</summary>
        public static SPFeatureReceiver CreateReceiver(string assembly, string receiverClass)
        {
            return (SPFeatureReceiver)Assembly.Load(assembly).CreateInstance(receiverClass, false, BindingFlags.Default, null, null, null, null)
                ?? throw new TypeLoadException(receiverClass + " is not in " + assembly);
        }

        private static void Feature(string assembly, string receiverClass, string scope, string[] args)
        {
            Farm farm = new Farm();
            SPFeatureReceiver receiver = CreateReceiver(assembly, receiverClass);
            for (int i = 4; i < args.Length; i++)
            {
                Console.WriteLine(args[i] + " at " + scope + " scope");
                if (args[i] == "activate")
                    receiver.FeatureActivated(farm.Properties(scope));
                else if (args[i] == "deactivate")
                    receiver.FeatureDeactivating(farm.Properties(scope));
                else
                    throw new ArgumentException("unknown action " + args[i]);

                Console.WriteLine("  web.config modifications: " + farm.WebApplication.WebConfigModifications.Count);
                foreach (SPWebConfigModification modification in farm.WebApplication.WebConfigModifications)
                    Console.WriteLine("    {0} | {1} | {2} | {3}", modification.Owner, modification.Path, modification.Name, modification.Value);
                Console.WriteLine("  applied to web.config: " + farm.WebApplication.AppliedWebConfigModifications.Length);
                Console.WriteLine("  solution deployed to the web application: " + (farm.Solution.DeployedWebApplications.Contains(farm.WebApplication) ? "yes" : "no"));
            }
        }

        private static void Edit(string xmlUrl, string xsltUrl)
        {
            XmlWebPart part = new XmlWebPart { XmlUrl = "/example/data.xml", XsltUrl = "/example/view.xslt" };
            XmlEditorPart xmlEditor = new XmlEditorPart();
            XsltEditorPart xsltEditor = new XsltEditorPart();
            foreach (EditorPart editor in new EditorPart[] { xmlEditor, xsltEditor })
            {
                SetPartToEdit(editor, part);
                editor.SyncChanges();
                Console.WriteLine(editor.GetType().Name + " shows: " + TextBox(editor).Text);
            }

            TextBox(xmlEditor).Text = xmlUrl;
            TextBox(xsltEditor).Text = xsltUrl;
            xmlEditor.ApplyChanges();
            xsltEditor.ApplyChanges();
            Console.WriteLine("XmlUrl: " + part.XmlUrl);
            Console.WriteLine("XsltUrl: " + part.XsltUrl);
        }

        /// <summary>
        /// Hands the part to the editor as the EditorZone does; Mono's System.Web has no zone, and
        /// EditorPart keeps the part in its field webPartToEdit.
        /// </summary>
        public static void SetPartToEdit(EditorPart editor, WebPart part)
        {
            typeof(EditorPart).GetField("webPartToEdit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, part);
        }

        /// <summary>The editor's text box, which follows its label once its child controls exist.</summary>
        public static TextBox TextBox(EditorPart editor)
        {
            return (TextBox)editor.Controls[1];
        }
    }

    /// <summary>A farm with one web application, a site collection with its root web, and the feature's solution, not yet deployed.</summary>
    public class Farm
    {
        public readonly SPWebApplication WebApplication = new SPWebApplication();
        public readonly SPSite Site;
        public readonly SPWeb Web;
        public readonly SPSolution Solution = new SPSolution(Guid.NewGuid()) { ContainsWebApplicationResource = true };

        public Farm()
        {
            Site = new SPSite { WebApplication = WebApplication };
            Web = new SPWeb { Site = Site };
            SPFarm.Local.Solutions.Add(Solution);
            SPFarm.Local.Services.GetValue<SPWebService>().WebApplications.Add(WebApplication);
        }

        /// <summary>What SharePoint hands a receiver for the feature at the given scope.</summary>
        public SPFeatureReceiverProperties Properties(string scope)
        {
            object parent;
            if (scope == "site") parent = Site;
            else if (scope == "web") parent = Web;
            else if (scope == "webapp") parent = WebApplication;
            else if (scope == "farm") parent = SPFarm.Local;
            else throw new ArgumentException("unknown scope " + scope);

            return new SPFeatureReceiverProperties
            {
                Feature = new SPFeature { Parent = parent },
                Definition = new SPFeatureDefinition { SolutionId = Solution.Id }
            };
        }
    }

    /// <summary>A web part of the example's own, edited by the two editor panels.</summary>
    public class XmlWebPart : WebPart, IXmlWebPart
    {
        public string XmlUrl { get; set; }
        public string XsltUrl { get; set; }
    }

    /// <summary>An ASP.NET application of a folder, in an app domain of its own.</summary>
    public class PageHost : MarshalByRefObject
    {
        public static PageHost Create(string folder, string applicationPath)
        {
            return (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), applicationPath, folder);
        }

        /// <summary>The HTML that a GET of the page returns, with the If-Modified-Since header when one is given.</summary>
        public string Render(string page, string ifModifiedSince)
        {
            StringWriter output = new StringWriter();
            HttpRuntime.ProcessRequest(new Request(page, output, ifModifiedSince));
            return output.ToString();
        }

        private class Request : SimpleWorkerRequest
        {
            private readonly string ifModifiedSince;

            public Request(string page, TextWriter output, string ifModifiedSince) : base(page, "", output)
            {
                this.ifModifiedSince = ifModifiedSince;
            }

            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderIfModifiedSince ? ifModifiedSince : base.GetKnownRequestHeader(index);
            }
        }
    }
}
