<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.accordionpanel" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
