<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.htmleditor" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
