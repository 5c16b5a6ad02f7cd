<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.UploadTest" %>
<!DOCTYPE html>
<html>
<body>
<form id="form1" runat="server">
    <asp:FileUpload ID="Filedata" runat="server" />
</form>
</body>
</html>
