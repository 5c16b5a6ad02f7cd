<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.regextest" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
