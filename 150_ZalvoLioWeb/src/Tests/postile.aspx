<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.postile" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
