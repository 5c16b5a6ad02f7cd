<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.WebForm1" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
