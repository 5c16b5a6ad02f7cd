<%@ Page Language="C#" Inherits="ZalvoLio.Web.Tests.formSerialize1" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
