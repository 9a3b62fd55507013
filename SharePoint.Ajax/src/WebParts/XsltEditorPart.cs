/*
 * Editor pane for the XsltUrl of the web part being edited, built the same way as the XML editor.
 * SyncChanges loads the part's value into a text box, and ApplyChanges saves the box's text back,
 * creating the box first if needed.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SharePoint.Ajax.WebParts
{
    public class XsltEditorPart : EditorPart
    {
        private string xsltUrl;
        protected TextBox xsltInput;

        public XsltEditorPart()
        {
            Title = "XSLT Transform Source";
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ToolTip = "Control this WebPart's display by configuring the XSLT Source.";
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            xsltInput = new TextBox();

            Controls.Add(new LiteralControl("<b>Xslt URL: </b><br/>"));
            Controls.Add(xsltInput);
        }

        public IXmlWebPart XmlPart
        {
            get
            {
                // The result is null if the edited part lacks IXmlWebPart, which both ApplyChanges
                // and SyncChanges assume it has.
                return WebPartToEdit as IXmlWebPart;
            }
        }

        public override bool ApplyChanges()
        {
            EnsureChildControls();

            this.xsltUrl = xsltInput.Text;
            // An empty box stores an empty string, not null; returning true reports that the
            // change was applied.
            XmlPart.XsltUrl = xsltUrl;

            return true;
        }

        public override void SyncChanges()
        {
            this.xsltUrl = XmlPart.XsltUrl;

            EnsureChildControls();

            xsltInput.Text = xsltUrl;
        }
    }
}
