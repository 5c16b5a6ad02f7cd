<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.TranTest" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
    <div id="xxx" runat="server"></div>
</form>
</body>
</html>
