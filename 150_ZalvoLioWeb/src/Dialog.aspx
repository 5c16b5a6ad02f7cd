<%@ Page Language="C#" Inherits="ZalvoLio.Web.Dialog" %>
<!DOCTYPE html>
<html>
<body>
</body>
</html>
