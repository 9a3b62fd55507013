/*
 * Renders real pages through ASP.NET in a second app domain and inspects the HTML. The Application
 * fixture is built once for the class, lays out a temporary site with the build output in bin/,
 * and deletes it on dispose. Each test renders through its PageHost and counts or matches
 * fragments of the output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Host;
using SharePoint.Ajax;
using Xunit;

namespace Tests
{
    /// <summary>An ASP.NET application of a temporary folder, with the test's output as its bin/.</summary>
    public class Application : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form makes the folder unique, so parallel or earlier runs never collide.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "SharePoint.Ajax.Tests." + Guid.NewGuid().ToString("N"));
        public readonly PageHost Host;

        public Application()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(Folder, "bin"));
            // Directory.GetFiles is not recursive, so only top-level output files reach bin/,
            // where the new app domain loads assemblies.
            foreach (string file in Directory.GetFiles(output))
                File.Copy(file, Path.Combine(Folder, "bin", Path.GetFileName(file)));
            File.Copy(Path.Combine(output, "Default.aspx"), Path.Combine(Folder, "Default.aspx"));
            // If Default.aspx lacks this exact form tag, Replace changes nothing and Own.aspx gets
            // no ScriptManager of its own.
            File.WriteAllText(Path.Combine(Folder, "Own.aspx"),
                File.ReadAllText(Path.Combine(output, "Default.aspx")).Replace("<form id=\"form\" runat=\"server\">", "<form id=\"form\" runat=\"server\"><asp:ScriptManager ID=\"own\" runat=\"server\" />"));
            // SPContext.Current joins the request's authority with this application path, which
            // gives the expected web URL ending in /sites/team.
            Host = PageHost.Create(Folder, "/sites/team");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    public class PageTests : IClassFixture<Application>
    {
        /// <summary>
        /// This is computed the same way as the cache key and appears after "?" on each script URL.
        /// </summary>
        private static readonly string CacheKey = typeof(AjaxRuntimeControl).Assembly.ManifestModule.ModuleVersionId.GetHashCode().ToString(CultureInfo.InvariantCulture);
        private readonly Application application;

        public PageTests(Application application)
        {
            this.application = application;
        }

        private static int Count(string html, string text)
        {
            // Escaping makes ".", "?" and "(" literal, and Matches counts matches that don't
            // overlap.
            return Regex.Matches(html, Regex.Escape(text)).Count;
        }

        [Fact]
        public void TwoControlsRegisterTheScriptsTheCheckAndTheWebUrlOnce()
        {
            string html = application.Host.Render("Default.aspx", null);

            // Default.aspx holds two controls, yet each script, the check and the web URL must
            // appear exactly once.
            foreach (string script in new[] { "SharePoint.Ajax.js", "XmlComponent.js", "XHtmlComponent.js" })
                Assert.Equal(1, Count(html, "src=\"/_layouts/SharePoint.Ajax/" + script + "?" + CacheKey + "\""));
            Assert.Equal(1, Count(html, "window.spWebUrl"));
            // The host part may be any authority without a slash or quote, because the test
            // server's name varies.
            Assert.Matches("window.spWebUrl = 'http://[^/']+/sites/team';", html);
            Assert.Equal(1, Count(html, "if (typeof(Sys)=='undefined' || typeof(Sys.Application)=='undefined')"));
        }

        [Fact]
        public void ScriptsGoIntoThePagesOwnScriptManager()
        {
            string html = application.Host.Render("Own.aspx", null);

            Assert.Equal(1, Count(html, "src=\"/_layouts/SharePoint.Ajax/SharePoint.Ajax.js?" + CacheKey + "\""));
            // One initialization call, naming 'own', shows that the scripts went into the page's
            // ScriptManager and that no second one was added.
            Assert.Equal(1, Count(html, "PageRequestManager._initialize("));
            Assert.Contains("PageRequestManager._initialize('own'", html);
        }

        [Theory]
        [InlineData("Sun, 13 Dec 2026 10:00:00 GMT", "2026-12-13T10:00:00.0000000Z")]
        [InlineData(null, "")]
        [InlineData("", "")]
        [InlineData("not a date", "")]
        public void LastModifiedIsTheIfModifiedSinceHeaderInUtc(string header, string expected)
        {
            // The header reaches the page through Request.GetKnownRequestHeader; missing, empty or
            // unparsable values must all leave the span empty, and a valid one appears in
            // round-trip UTC form with seven fractional digits and a Z.
            string html = application.Host.Render("Default.aspx", header);

            Assert.Contains("<span id=\"lastModified\">" + expected + "</span>", html);
        }
    }
}
