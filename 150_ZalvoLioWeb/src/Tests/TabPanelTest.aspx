<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.TabPanelTest" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
