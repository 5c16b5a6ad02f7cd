<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.DocDownloadTest" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
