/*
 * Defines shared string constants: the names of the script, XSLT and XML resources, and the MIME
 * content types for JavaScript and XML.
 */
using System.Web;

namespace SharePoint.Ajax.Config
{
	public static class Scripts
	{
		// Script names so other apps can use them
		public const string ListJS = "SharePoint.Ajax.Script.List.js";
		public const string AjaxJS = "SharePoint.Ajax.Script.SharePoint.Ajax.js";
		public const string XmlComponentJS = "SharePoint.Ajax.Script.XmlComponent.js";
		public const string RssXslt = "SharePoint.Ajax.Xml.Rss.xslt";
        public const string RssXml = "SharePoint.Ajax.Xml.Rss.xml";
	}

	public static class ContentTypes
	{
		/// <summary>
		/// Standard MIME type string for the .js names above.
		/// </summary>
		public const string JavaScript = "text/javascript";
		public const string Xml = "text/xml";
	}
}
