<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.scrollWidth" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
