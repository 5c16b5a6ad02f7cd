<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.iframeTest" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
