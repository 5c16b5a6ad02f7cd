<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.DateFormat" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
