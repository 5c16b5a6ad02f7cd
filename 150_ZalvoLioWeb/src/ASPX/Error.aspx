<%@ Page Language="C#" Inherits="ZalvoLio.Web.ASPX.Error" %>
<!DOCTYPE html>
<html>
<body>
    <div id="lbError" runat="server"></div>
</body>
</html>
