<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.ueditor" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"></head>
<body>
</body>
</html>
