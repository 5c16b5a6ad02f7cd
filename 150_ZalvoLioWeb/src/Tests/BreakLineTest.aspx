<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.BreakLineTest" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
