<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.LayoutTest" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"></head>
<body>
</body>
</html>
