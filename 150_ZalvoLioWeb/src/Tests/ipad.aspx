<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.ipad" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
