<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.dataviewtest3" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"></head>
<body>
</body>
</html>
