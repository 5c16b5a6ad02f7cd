<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.mschart" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
