<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.DocDownload" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
