<%@ Page Language="C#" Inherits="ZalvoLio.Web.ASPX.InstallOfficeCOntrol" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"></head>
<body>
</body>
</html>
