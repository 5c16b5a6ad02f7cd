<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.EnumTest" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
    <asp:Label ID="Label1" runat="server" />
</form>
</body>
</html>
