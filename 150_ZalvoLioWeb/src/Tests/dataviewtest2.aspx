<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.dataviewtest2" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
