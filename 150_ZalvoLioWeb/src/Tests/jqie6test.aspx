<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.jqie6test" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
