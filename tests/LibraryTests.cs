/*
 * Checks two parts of the library with no ASP.NET page: the XML and XSLT editor panels, which
 * round-trip their URLs between text box and part, and the cache key, which must match a value
 * computed here.
 */
using System.Globalization;
using Host;
using SharePoint.Ajax.WebParts;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void EditorPanelsShowAndWriteTheirUrls()
        {
            XmlWebPart part = new XmlWebPart { XmlUrl = "/data.xml", XsltUrl = "/view.xslt" };
            XmlEditorPart xmlEditor = new XmlEditorPart();
            XsltEditorPart xsltEditor = new XsltEditorPart();
            // No EditorZone exists here, so the part goes into each editor's private field by
            // reflection.
            Program.SetPartToEdit(xmlEditor, part);
            Program.SetPartToEdit(xsltEditor, part);

            // SyncChanges copies the part's URL into the text box; ApplyChanges below writes the
            // edited text back.
            xmlEditor.SyncChanges();
            xsltEditor.SyncChanges();
            Assert.Equal("/data.xml", Program.TextBox(xmlEditor).Text);
            Assert.Equal("/view.xslt", Program.TextBox(xsltEditor).Text);

            Program.TextBox(xmlEditor).Text = "/news.xml";
            Program.TextBox(xsltEditor).Text = "/news.xslt";
            xmlEditor.ApplyChanges();
            xsltEditor.ApplyChanges();
            Assert.Equal("/news.xml", part.XmlUrl);
            Assert.Equal("/news.xslt", part.XsltUrl);
        }

        [Fact]
        public void KeyIsTheInvariantHashOfTheModuleVersionId()
        {
            // The invariant culture fixes how a negative hash is formatted, for example "-123"
            // with an ASCII minus whatever the current culture is.
            string expected = typeof(BelvaLio.AllemexCache).Assembly.ManifestModule.ModuleVersionId.GetHashCode().ToString(CultureInfo.InvariantCulture);

            Assert.Equal(expected, BelvaLio.AllemexCache.Key);
        }
    }
}
