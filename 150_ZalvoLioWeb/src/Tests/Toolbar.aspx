<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.Toolbar" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
