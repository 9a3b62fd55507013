<%@ Page Language="C#" %>
<%@ Register TagPrefix="ajax" Namespace="SharePoint.Ajax" Assembly="SharePoint.Ajax" %>
<html>
<body>
<form id="form" runat="server">
<%-- Two web parts on one page each bring an AjaxRuntimeControl. --%>
<ajax:AjaxRuntimeControl ID="first" runat="server" />
<ajax:AjaxRuntimeControl ID="second" runat="server" />
<p>If-Modified-Since (UTC): <span id="lastModified"><%= string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:o}", SharePoint.Ajax.Utility.GetLastModifiedUTC(Context)) %></span></p>
</form>
</body>
</html>
