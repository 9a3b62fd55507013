/*
 * Contract for web parts whose XML source and XSLT transform are configured by URL.
 */
namespace SharePoint.Ajax.WebParts
{
    public interface IXmlWebPart
    {
        string XmlUrl 
        {
            get;
            set;
        }

        string XsltUrl
        {
            get;
            set;
        }
    }
}
