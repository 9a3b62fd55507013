/*
 * Editor pane that lets a user set the XmlUrl of the web part being edited through one text box.
 * SyncChanges copies the part's value into the box, and ApplyChanges writes the box's text back.
 * Both call EnsureChildControls first so the box exists before it is used.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SharePoint.Ajax.WebParts
{
    public class XmlEditorPart : EditorPart
    {
        private string xmlUrl;

       protected TextBox xmlInput;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Title = "XML Data Source";
            this.ToolTip = "Control this WebPart's content by configuring the XML Data Source.";
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            xmlInput = new TextBox();

            this.Controls.Add(new LiteralControl("<b>Xml URL: </b><br/>"));
            this.Controls.Add(xmlInput);
        }

        public IXmlWebPart XmlPart
        {
            get
            {
                // The result is null when the edited part does not implement IXmlWebPart;
                // ApplyChanges and SyncChanges assume it is non-null.
                return WebPartToEdit as IXmlWebPart;
            }
        }

        public override bool ApplyChanges()
        {
            EnsureChildControls();

            this.xmlUrl = xmlInput.Text;
            XmlPart.XmlUrl = xmlUrl;
            
            return true;
        }

        public override void SyncChanges()
        {
            this.xmlUrl = XmlPart.XmlUrl;

            EnsureChildControls();

            xmlInput.Text = xmlUrl;
        }
    }
}
